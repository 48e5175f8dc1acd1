/*
 * Checks whether a string is well-formed JSON without building any values. CheckString walks the
 * text once through a shared cursor, _Index, switching between reading a value and deciding from
 * the mode on top of _Stack what may follow it. The Check* helpers each consume one token at
 * _Index and return false at the first mismatch. All three fields are reset at the start of every
 * CheckString call, so one instance can be reused, but not by two calls at once.
 */
using System.Collections.Generic;

namespace VALMEBEX
{
    /// <summary>
    /// Push-down JSON validator. The stack holds one JsonCheckerMode per open container (Done at
    /// the bottom for the top level), so nesting depth is bounded only by memory. Any JSON value
    /// is accepted at the top level; text after it, other than white space, is an error.
    /// </summary>
    internal class JsonChecker
    {
        /// <summary>
        /// The top entry says what may follow a finished value: Done, Array or Object. Key and
        /// String are on top only while a member name or a string is being read.
        /// </summary>
        private Stack<JsonCheckerMode> _Stack;
        private string _Json;
        private int _Index;

        public JsonChecker()
        {
        }

        /// <summary>
        /// Returns false, never throws, for null or malformed text.
        /// </summary>
        public bool CheckString(string json)
        {
            if (json == null)
            {
                return false;
            }

            _Json = json;
            _Index = 0;
            _Stack = new Stack<JsonCheckerMode>();
            // With the Done sentinel at the bottom, only trailing white space may remain once the
            // outermost value has ended.
            _Stack.Push(JsonCheckerMode.Done);

            // true: a value is expected at _Index; false: a value has just ended.
            bool expectValue = true;

            while (true)
            {
                SkipWhiteSpace();

                if (expectValue)
                {
                    if (_Index >= _Json.Length)
                    {
                        return false;
                    }

                    char c = _Json[_Index];
                    if (c == '{')
                    {
                        _Index++;
                        // Pushed as Key rather than Object so that CheckKey can swap it for Object
                        // once the first "name": is read. An empty object is popped before that
                        // happens.
                        _Stack.Push(JsonCheckerMode.Key);
                        SkipWhiteSpace();
                        if (Peek() == '}')
                        {
                            _Index++;
                            _Stack.Pop();
                            expectValue = false;
                        }
                        else if (!CheckKey())
                        {
                            return false;
                        }
                    }
                    else if (c == '[')
                    {
                        _Index++;
                        _Stack.Push(JsonCheckerMode.Array);
                        SkipWhiteSpace();
                        if (Peek() == ']')
                        {
                            _Index++;
                            _Stack.Pop();
                            expectValue = false;
                        }
                    }
                    else if (CheckScalar())
                    {
                        expectValue = false;
                    }
                    else
                    {
                        return false;
                    }
                    // A non-empty container that was just opened leaves expectValue true, so its
                    // first element or member value is read on the next pass.
                    continue;
                }

                // After a value: the enclosing mode says what may follow.
                char next = Peek();
                switch (_Stack.Peek())
                {
                    case JsonCheckerMode.Done:
                        // White space has already been skipped, so "[1] " passes, while "[1] x"
                        // fails here with _Index still at 'x'.
                        return _Index == _Json.Length;

                    case JsonCheckerMode.Array:
                        if (next == ',')
                        {
                            _Index++;
                            // A trailing comma such as [1,] fails on the next pass, because ']'
                            // cannot start a value.
                            expectValue = true;
                        }
                        else if (next == ']')
                        {
                            _Index++;
                            // expectValue stays false because the closed array is itself a
                            // finished value in whatever encloses it.
                            _Stack.Pop();
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    case JsonCheckerMode.Object:
                        if (next == ',')
                        {
                            _Index++;
                            // Object is swapped back to Key so that CheckKey can read the next
                            // name. CheckKey requires a quote, so {"a":1,} fails.
                            _Stack.Pop();
                            _Stack.Push(JsonCheckerMode.Key);
                            SkipWhiteSpace();
                            if (!CheckKey())
                            {
                                return false;
                            }
                            expectValue = true;
                        }
                        else if (next == '}')
                        {
                            _Index++;
                            _Stack.Pop();
                        }
                        else
                        {
                            return false;
                        }
                        break;

                    default:
                        // The paths above never leave Key or String on top after a value, so
                        // reaching here counts as invalid text.
                        return false;
                }
            }
        }

        /// <summary>
        /// Reads "key" and the colon after it, and turns the Key mode on top into Object.
        /// </summary>
        private bool CheckKey()
        {
            // Only a quoted string may name a member, so {a:1} fails here.
            if (Peek() != '"' || !CheckStringValue())
            {
                return false;
            }

            SkipWhiteSpace();
            if (Peek() != ':')
            {
                return false;
            }
            _Index++;

            _Stack.Pop();
            _Stack.Push(JsonCheckerMode.Object);
            return true;
        }

        private bool CheckScalar()
        {
            char c = Peek();
            if (c == '"')
            {
                return CheckStringValue();
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return CheckNumber();
            }
            return CheckLiteral("true") || CheckLiteral("false") || CheckLiteral("null");
        }

        /// <summary>
        /// A quoted string: no raw control characters, and only the escapes JSON defines.
        /// </summary>
        private bool CheckStringValue()
        {
            // String stays on the stack only while the string is open. A failed string returns
            // false with String still pushed, but CheckString then returns false at once, and the
            // next call builds a new stack.
            _Stack.Push(JsonCheckerMode.String);
            _Index++;

            while (_Index < _Json.Length)
            {
                char c = _Json[_Index++];
                if (c == '"')
                {
                    _Stack.Pop();
                    return true;
                }
                // Raw characters below 0x20, such as a literal newline, must be escaped inside a
                // string.
                if (c < 0x20)
                {
                    return false;
                }
                if (c == '\\')
                {
                    if (_Index >= _Json.Length)
                    {
                        return false;
                    }

                    char e = _Json[_Index++];
                    if (e == 'u')
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            if (_Index >= _Json.Length || !IsHexDigit(_Json[_Index++]))
                            {
                                return false;
                            }
                        }
                    }
                    else if ("\"\\/bfnrt".IndexOf(e) < 0)
                    {
                        return false;
                    }
                }
            }
            // Reached when the text ends before the closing quote.
            return false;
        }

        /// <summary>
        /// -?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?
        /// </summary>
        private bool CheckNumber()
        {
            if (Peek() == '-')
            {
                _Index++;
            }

            // A leading 0 is consumed on its own, so "01" is not read as one number: the number
            // ends after the 0, and the leftover 1 fails in CheckString.
            if (Peek() == '0')
            {
                _Index++;
            }
            else if (!SkipDigits())
            {
                return false;
            }

            if (Peek() == '.')
            {
                _Index++;
                // A fraction or exponent needs at least one digit, so "1." and "1e" both fail.
                if (!SkipDigits())
                {
                    return false;
                }
            }

            if (Peek() == 'e' || Peek() == 'E')
            {
                _Index++;
                if (Peek() == '+' || Peek() == '-')
                {
                    _Index++;
                }
                if (!SkipDigits())
                {
                    return false;
                }
            }
            return true;
        }

        private bool SkipDigits()
        {
            int start = _Index;
            while (Peek() >= '0' && Peek() <= '9')
            {
                _Index++;
            }
            return _Index > start;
        }

        private bool CheckLiteral(string literal)
        {
            // Near the end of the text, fewer characters remain to compare, so a truncated literal
            // such as "tru" differs and fails. "trueX" passes here but fails afterwards on the
            // leftover X.
            if (string.CompareOrdinal(_Json, _Index, literal, 0, literal.Length) != 0)
            {
                return false;
            }
            _Index += literal.Length;
            return true;
        }

        private void SkipWhiteSpace()
        {
            // Only these four JSON white-space characters are skipped; any other space character
            // is an error.
            while (_Index < _Json.Length && (_Json[_Index] == ' ' || _Json[_Index] == '\t' || _Json[_Index] == '\n' || _Json[_Index] == '\r'))
            {
                _Index++;
            }
        }

        /// <summary>
        /// The character at the current index, or '\0' past the end.
        /// </summary>
        private char Peek()
        {
            // '\0' matches none of the characters the callers test for, so reading past the end
            // always counts as a mismatch.
            return _Index < _Json.Length ? _Json[_Index] : '\0';
        }

        private static bool IsHexDigit(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }
    }
}
