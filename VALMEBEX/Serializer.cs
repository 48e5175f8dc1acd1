/*
 * Converts values to and from a hand-built JSON text form through static methods. Objects are
 * written by a SerializeCallback that fills a key-to-value-text dictionary. They are read back by
 * a character scanner that hands each top-level key and its raw value text to a
 * DeserializeCallback, so the callbacks decide how each member is encoded. The Fast variants work
 * on Serializable objects and keep the last JSON text inside the object, reusing it until the
 * object is flagged dirty. Arrays of objects are first split into raw object strings by
 * DeserializeRawArray. The scalar and scalar-array helpers parse through ParseAssistant, and
 * EscapeString and UnescapeString convert string escapes in both directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace VALMEBEX
{
    //! VALMEBEX utility for advanced object serialization
    /*! This class is used to serialize and deserialize object to/from JSON object.
     */
    public class Serializer
    {
        /// <summary>
        /// Instances hold no state and every other member here is static, so callers use the class
        /// name directly.
        /// </summary>
        public Serializer ()
        {

        }
        #region Object of type Serializable

        //! Serializes object of base class type Serializable to JSON string.
        /*! If object was implementing base class Serializable and when calling SerializeObject(source, Type_SerializeCallback)
            serialization was already performed without changing source object, then function returns cached JSON data.
            After serialization, source object is clean (dirty state is false) until dirty state is explicitly set to true.
        */
        public static string SerializeObjectFast<T>(T source, SerializeCallback<T> callback) where T : Serializable
        {
            // A null source is written as the literal null, and nothing is cached because there is
            // no object to hold the text.
            if (source == null)
                return "null";

            // Re-serializes only when no text has been stored yet or the object is flagged dirty;
            // otherwise the stored text is reused and the callback is not called. Setting
            // Serialized sets IsSerialized and clears IsDirty, so member changes made without
            // setting IsDirty are not picked up.
            if (!source.IsSerialized || source.IsDirty)
                source.Serialized = SerializeObject(source, callback);
            
            // For an object built by DeserializeObjectFast and not marked dirty since, this is its
            // original input text.
            return source.Serialized;               
        }

        //! Overloaded regular method for serialization of objects of non Serializable types.
        /*! Serializes object of non base class type Serializable to JSON string.
        */
        public static string SerializeObject<T>(T source, SerializeCallback<T> callback)
        {
            // A null source gives the literal null without calling the callback.
            if (source == null)
                return "null";

            // The callback receives an empty dictionary and must add each member as a key mapped
            // to already-serialized JSON value text. Values are copied into the output unchanged,
            // so they must be complete JSON fragments such as the output of SerializeInteger or
            // SerializeString.
            Dictionary<string, string> values = new Dictionary<string, string>();
            callback(source, values);

            // Only keys are quoted and escaped here. For a callback that adds (id,
            // SerializeInteger(5)) and (name, SerializeString("x")), the result is
            // {"id":5,"name":"x"}, with pairs in the dictionary's enumeration order.
            List<string> lines = new List<string>(values.Count);
            foreach (string key in values.Keys)
                lines.Add(SerializeString(key) + ":" + values[key]);

            // An empty dictionary gives {}.
            return "{" + string.Join(",", lines.ToArray()) + "}";
        }

        //! Deserializes object from JSON string with attached data.
        /*! Objects are always created, with parameter default values.
            Method also sets raw JSON data for faster serialization, if object is constructed from Serializable class.
        */
        public static T DeserializeObjectFast<T>(string json, EmptyFunction<T> creator, DeserializeCallback<T> callback) where T : Serializable
        {
            // Parses normally first, then stores the untrimmed input as the object's cached JSON,
            // which marks it serialized and clean. A later SerializeObjectFast then returns this
            // exact text until IsDirty is set.
            T obj = DeserializeObject(json, creator, callback);
            // Null, the literal null and too-short input give default(T), and then nothing is
            // cached.
            if (obj != null)
                obj.Serialized = json;
            return obj;
        }

        //! Overloaded regular method for deserialization of objects of non Serializable types.
        /*! Objects are always created, with parameter default values.
        */
        public static T DeserializeObject<T>(string json, EmptyFunction<T> creator, DeserializeCallback<T> callback)
        {
            // Null input gives default(T) without calling the creator.
            if (json == null)
                return default(T);

            // Surrounding whitespace is removed first so the brace checks below see the real first
            // and last characters.
            json = json.Trim();
            if (json == null || json.Equals("null") || json.Length < 2)
                return default(T);

            // The object is created before the shape is checked. For {} or any text not wrapped in
            // braces, the fresh object from the creator is returned and the callback is never
            // called.
            T obj = creator();
            
            if (json[0] == '{' && json[json.Length - 1] == '}' && json.Length > 2)
            {
                // The outer braces are removed and a comma is appended so the last pair is flushed
                // by the same comma branch as every other pair. For {"a":1,"b":{"c":2}} the
                // scanned text is "a":1,"b":{"c":2}, and the callback receives (a, 1) and then (b,
                // {"c":2}).
                json = json.Substring(1, json.Length - 2) + ",";

                //--> IGNORING FOR ALL CHARACTERS WITHIN PARENTHESES
                int nLevel = 0;
                // Brace depth and bracket depth are counted separately. A colon or comma splits
                // pairs only while both are zero, so commas inside nested objects and arrays stay
                // part of the value.
                int nLevelArray = 0; 
                //--> IGNORING FOR ESCAPE CHARACTERS
                bool insideQuotation = false;
                // Holds the index of the last backslash that opened an escape inside quotes.
                // Starting at -2 keeps the first character (i = 0) from being treated as escaped,
                // since -2 never equals i - 1 there.
                int escape = -2;
                // Remembers which quote kind opened the current string, so a quote of the other
                // kind inside it is ordinary text.
                StringType insideStringType = StringType.None;

                // Start indexes of the current key and value. Pairs are cut out with Substring, so
                // structural characters skipped by continue are still included in the extracted
                // text.
                int iStartKey = 0;
                int iStartVal = 0;
                
                string key = string.Empty;
                string val = string.Empty;

                for (int i = 0; i < json.Length; i++)
                {
                    char c = json[i];

                    // True when the previous character was an escaping backslash. An escaped quote
                    // then does not toggle the string state, and an escaped backslash does not
                    // open a new escape.
                    bool bFounded = (escape == (i - 1));

                    bool bFoundCommand = false;
                    // Braces and brackets count only outside quotes, so a } inside a string value
                    // leaves the depth unchanged.
                    if (!insideQuotation)
                    {
                        switch (c)
                        {
                            case '|':
                                break;
                            case '{':
                                nLevel++;
                                bFoundCommand = true;
                                break;
                            case '}':
                                nLevel--;
                                bFoundCommand = true;
                                break;
                            case '[':
                                nLevelArray++;
                                bFoundCommand = true;
                                break;
                            case ']':
                                nLevelArray--;
                                bFoundCommand = true;
                                break;
                            default:
                                break;
                        }
                    }

                    // A structural character needs no further handling; its position is still
                    // covered by the key or value substring.
                    if (bFoundCommand)
                        continue;

                    // An unescaped backslash inside a string marks only the next character as
                    // escaped. After two backslashes in a row, a following quote therefore does
                    // close the string.
                    if (insideQuotation && c == '\\' && !bFounded)
                    {
                        escape = i;
                        bFoundCommand = true;
                    }

                    if (bFoundCommand)
                        continue;
                    
                    //--> KEY/VALUE SEPARATOR
                    if (nLevel == 0 && nLevelArray == 0)
                    {
                        // At depth zero a colon ends the key and a comma ends the value. Inside
                        // quotes both are plain text, but they still end this iteration early,
                        // which changes nothing because they are not quotes.
                        switch (c)
                        {
                            case ':':
                                if (!insideQuotation)
                                {
                                    // The key is everything since the last pair separator, trimmed
                                    // but still quoted; it is decoded with DeserializeString when
                                    // handed to the callback.
                                    key = json.Substring(iStartKey, i - iStartKey).Trim();
                                    iStartVal = i + 1;
                                }
                                bFoundCommand = true;
                                break;
                            case ',':
                                if (!insideQuotation)
                                {
                                    // The value is passed raw and trimmed, with quotes and nesting
                                    // intact, so the callback chooses the decoder, for example
                                    // DeserializeInteger or a nested DeserializeObject call.
                                    val = json.Substring(iStartVal, i - iStartVal).Trim();

                                    // An unquoted key reaches the callback as null, because
                                    // DeserializeString requires quotes. Pairs arrive in text
                                    // order, and a repeated key triggers the callback once per
                                    // occurrence.
                                    callback(obj, DeserializeString(key), val);

                                    // The next key starts right after this comma; the value start
                                    // is reset only when the next colon is seen.
                                    iStartKey = i + 1;
                                }
                                bFoundCommand = true;
                                break;
                            default:
                                break;
                        }
                    }
                    
                    if (bFoundCommand)
                        continue;

                    //--> TOGGLE QUOTATION MODE
                    if (c == '\'' || c == '\"')
                    {
                        // A quote right after an escaping backslash belongs to the string and
                        // leaves the quotation state unchanged.
                        if (!bFounded)
                        {
                            // Double quotes map to StringType.String and single quotes to
                            // StringType.Text.
                            StringType stType = (c == '\"' ? StringType.String : StringType.Text);

                            if (insideQuotation == false)
                            {
                                insideQuotation = true;
                                insideStringType = stType;
                            }
                            else if (insideStringType == stType)
                            {
                                // Only the quote kind that opened the string can close it.
                                insideQuotation = false;
                                insideStringType = StringType.None;
                            }
                            bFoundCommand = true;
                        }
                    }
                }
            }

            // Members not mentioned in the text keep the values the creator gave them.
            return obj;
        }
            
        #endregion
    
        #region Array of type Serialize

        //! Serializes array of objects of base class type Serializable to JSON string.
        /*! See SerializeObjectFast(T source, SerializeCallback<T> callback) description.
        */
        public static string SerializeObjectArrayFast<T>(T[] objects, SerializeCallback<T> callback) where T : Serializable
        {               
            // A null array gives null and an empty one gives []. Null elements are written as null
            // by SerializeObjectFast.
            if (objects == null)
                return "null";
            
            if (objects.Length == 0)
                return "[]";

            string[] jsons = new string[objects.Length];
            for (int i = 0; i < objects.Length; i++)
                jsons[i] = SerializeObjectFast(objects[i], callback);

            return "["+ string.Join(",", jsons) + "]";
        }

        //! Overloaded regular method for serialization of array of objects of non Serializable types.
        /*! Serializes array of objects of non base class type Serializable to JSON string.
        */
        public static string SerializeObjectArray<T>(T[] objects, SerializeCallback<T> callback)
        {
            // Same layout as SerializeObjectArrayFast but without caching, so the callback runs
            // for every non-null element.
            if (objects == null)
                return "null";
            
            if (objects.Length == 0)
                return "[]";
            
            string[] jsons = new string[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            jsons[i] = SerializeObject(objects[i], callback);
            
            return "["+ string.Join(",", jsons) + "]";
        }

        //! Deserializes array of objects from JSON string with attached data.
        /*! Objects are always created, with parameter default values.
            Method also set raw JSON data for faster serialization, if array is constructed from Serializable class.
         */
        public static List<T> DeserializeObjectArrayFast<T>(string json, EmptyFunction<T> creator, DeserializeCallback<T> callback) where T : Serializable
        {
            // The array is first split into raw object strings. A null result from
            // DeserializeRawArray, for null, the literal null or too-short input, is passed on as
            // null.
            List<string> jsons = DeserializeRawArray(json);
            if (jsons == null) 
                return null;

            List<T> list = new List<T>(jsons.Count);
            foreach(string j in jsons)
            {
                // Each object is parsed from its own raw substring, and that substring is what
                // gets cached next. A later SerializeObjectArrayFast therefore reproduces each
                // element's text exactly.
                T obj = DeserializeObject(j, creator, callback);
                obj.Serialized = j;
                list.Add(obj);
            }
            return list;
        }

        //! Overloaded regular method for deserialization of array of objects from JSON string.
        /*! Objects are always created, with parameter default values.
        */
        public static List<T> DeserializeObjectArray<T>(string json, EmptyFunction<T> creator, DeserializeCallback<T> callback)
        {
            // Array elements outside braces, such as bare numbers or strings, are skipped by
            // DeserializeRawArray, so the list holds one object per top-level {...}.
            List<string> jsons = DeserializeRawArray(json);
            if (jsons == null)
                return null;
            
            List<T> list = new List<T>(jsons.Count);
            foreach(string j in jsons)
            {
                // Objects come back in the order they appear in the text.
                T obj = DeserializeObject(j, creator, callback);
                list.Add(obj);
            }
            return list;
        }

        #endregion

        #region Array of type Raw
        //! Serializes array of objects from raw JSON to raw array JSON.
        public static string SerializeRawArray(string[] jsons)
        {
            // Elements are joined as given with no checks, so each must already be JSON text; an
            // empty array gives [].
            if (jsons == null)
                return "null";

            return "[" + string.Join(",", jsons) + "]";
        }

        //! Deserializes array of objects from raw JSON string into raw array JSON list.
        public static List<string> DeserializeRawArray(string json)
        {
            // Null, the literal null and text under two characters give null. Every other input
            // gives a list, which is empty when no object was found.
            if (json == null)
                return null;

            json = json.Trim();            
            if (json == "null" || json.Length < 2)
                return null;

            List<string> list = new List<string>();

            // Text not wrapped in brackets, or exactly [], yields an empty list rather than null.
            if ((json[0] == '[' && json[json.Length - 1] == ']') && json.Length > 2)
            {
                //--> PARENTHESES DATA IGNORING MODE: 0=OUTSIDE, 1=INSIDE PARENTHESES
                int nMode = 0;
                // Index of the { that opened the current top-level object. nMode is the brace
                // depth, and only a brace met at depth zero sets this start.
                int start = 0;

                //--> SELECTED SUBSTRING INDEXES
                int[] arInd = new int[2] { 0, 0 };

                //--> ESCAPE CHARACTER IGNORING
                bool insideQuotation = false;     //Toggle (only if Json is valid)
                // Starts at -2 so the first scanned character is never treated as escaped.
                int iEscape = -2;             //After catch solidus command "\"
                StringType insideStringType = StringType.None;        //Open and close symmetric

                //--> PARSE JSON WITHOUT BOUNDS
                for (int i = 1; i < json.Length - 1; i++)
                {
                    // The scan skips the outer brackets. For [{"a":1},{"b":[2]}] it returns
                    // {"a":1} and then {"b":[2]}.
                    char c = json[i];

                    //--> PARENTHESES COUNT
                    bool bSolidus = (iEscape == i - 1);

                    // Braces inside quoted strings are not counted, so {"t":"}"} stays a single
                    // element.
                    if (!insideQuotation)
                        switch (c)
                        {
                            // Only braces change the depth; commas, brackets and values outside
                            // objects are passed over and never added to the list.
                            case '{':
                                if (nMode == 0)
                                    start = i;

                                nMode++;
                                break;
                            case '}':
                                nMode--;
                                // Returning to depth zero closes a top-level object, and the
                                // substring runs from its opening brace to this closing brace
                                // inclusive.
                                if (nMode == 0)
                                {
                                    arInd[1] = i;
                                    list.Add(json.Substring(start, arInd[1] - start+1));
                                }
                                break;
                        }

                    //--> SOLIDUS COMMAND
                    if (insideQuotation && c == '\\' && !bSolidus)
                    {
                        //--> CATCH NEXT SOLIDUS
                        iEscape = i;
                    }
                    //--> TOGGLE QUOTATION MODE
                    else if (c == '\'' || c == '\"')
                    {
                        // A quote right after an escaping backslash does not toggle the string
                        // state.
                        if (!bSolidus)
                        {
                            // As in DeserializeObject, a string opened by one quote kind is closed
                            // only by that same kind.
                            StringType stType = (c == '\"' ? StringType.String : StringType.Text);

                            if (!insideQuotation)
                            {
                                insideQuotation = true;
                                insideStringType = stType;
                            }
                            else if (insideStringType == stType)
                            {
                                insideQuotation = false;
                                insideStringType = StringType.None;
                            }
                        }
                    }
                }
            }
            return list;
        }
        #endregion

        #region Array of type String

        //! Serializes array of strings to JSON string.
        public static string SerializeStringArray(string[] array)
        {
            // Null gives null. Each element goes through SerializeString, so null elements become
            // the literal null and the others are quoted and escaped.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeString(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of strings from JSON string.
        public static string[] DeserializeStringArray(string arrayJson)
        {
            // Null, empty input and the literal null give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;

            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;

            string[] strings = null;
            // Text starting with [ is treated as an array, and its first and last characters are
            // removed as the brackets.
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    // [] gives an empty array, not null.
                    strings = new string[0];
                }
                else
                {
                    // Only a comma outside quotes ends an element, so ["a,b","c"] gives a,b and c.
                    List<string> items = new List<string>();
                    // Holds the quote character of the string being scanned, or the null character
                    // when outside a string.
                    char quote = '\0';
                    int start = 0;
                    for (int i = 0; i < arrayJson.Length; i++)
                    {
                        char c = arrayJson[i];
                        // Inside a string a backslash skips the next character, so an escaped
                        // quote does not end the string.
                        if (quote != '\0' && c == '\\')
                            i++;
                        else if (quote != '\0' && c == quote)
                            quote = '\0';
                        else if (quote == '\0' && (c == '\"' || c == '\''))
                            quote = c;
                        else if (quote == '\0' && c == ',')
                        {
                            // Element text is taken raw here and decoded after the split.
                            items.Add(arrayJson.Substring(start, i - start));
                            start = i + 1;
                        }
                    }
                    // The text after the last comma is the final element; a trailing comma
                    // produces an empty string as the last element.
                    items.Add(arrayJson.Substring(start));
                    // Each element is then trimmed, stripped of matching outer quotes and
                    // unescaped. Unquoted text such as abc is kept as abc.
                    strings = items.ToArray();
                    // A null element, written as the literal null, reads back as null.
                    for (int i = 0; i < strings.Length; i++)
                        strings[i] = strings[i].Trim() == "null" ? null : UnescapeString(TrimQuotes(strings[i].Trim()));
                }
            }
            else 
            {
                // Text not starting with [ becomes a one-element array holding the trimmed text
                // unchanged, with no quote removal or escape decoding.
                strings = new string[1] { arrayJson };
            }

            return strings;
        }
        #endregion

        #region Type Raw

        //! Serializes raw JSON to raw type (uses as is)
        public static string SerializeRaw(string dataJson)
        {
            // Raw JSON is returned exactly as given, null included.
            return dataJson;
        }

        //! Serializes raw JSON string to raw type (uses as is)
        public static string DeserializeRaw(string dataJson)
        {
            // Null or empty gives null; otherwise only surrounding whitespace is removed.
            if (string.IsNullOrEmpty(dataJson))
                return null;

            return dataJson.Trim();
        }
        #endregion

        #region Type String

        //! Serializes string to JSON string. Escapes special characters by adding back slashes.
        public static string SerializeString(string value)
        {
            // Null becomes the unquoted literal null, which DeserializeString turns back into
            // null.
            if (value == null)
                return "null";
            // Always uses double quotes; the text a"b is written as "a\"b".
            return "\"" + EscapeString(value) + "\"";
        }

        //! Deserializes JSON data to string value. Changes escaped back slashes to special characters.
        public static string DeserializeString(string valueJson)
        {
            // Null, empty, whitespace-only input and the literal null all give null.
            if (string.IsNullOrEmpty(valueJson))
                return null;

            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;

            // Each end may carry either quote kind. Unquoted text, such as a bare number, gives
            // null rather than a string.
            bool hasStart = valueJson.StartsWith("\"") || valueJson.StartsWith("'");
            bool hasEnd = valueJson.EndsWith("\"") || valueJson.EndsWith("'");
            if (!hasStart || !hasEnd)
                return null;

            // TrimQuotes removes the outer quotes only when both ends match; escapes are decoded
            // afterwards.
            return UnescapeString(TrimQuotes(valueJson));
        }
        #endregion

        #region Type Boolean
        
        //! Serializes array of bools to JSON string.
        public static string SerializeBooleanArray(bool[] array)
        {
            // Null gives null; elements are written as lowercase true or false.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeBoolean(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of bools from JSON string.
        public static bool[] DeserializeBooleanArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            bool[] array = null;
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new bool[0];
                }
                else
                {
                    // Elements are split on every comma. An element that is null or not a boolean
                    // makes .Value throw InvalidOperationException, so the whole call fails
                    // instead of returning a partial array.
                    string[] strings = arrayJson.Split(',');
                    array = new bool[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeBoolean(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes bool value to JSON string.
        public static string SerializeBoolean(bool? value)
        {
            // Writes lowercase true or false, which bool.TryParse reads back.
            if (value == null)
                return "null";
            if (value.Value)
                return "true";
            else
                return "false";
        }

        //! Deserializes bool value from JSON string.
        public static bool? DeserializeBoolean(string valueJson)
        {
            // Null, empty input and the literal null give null.
            if (string.IsNullOrEmpty(valueJson))
                return null;
                
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;

            bool value = false;
            // bool.TryParse ignores case and surrounding whitespace, so True is accepted. Any
            // other text gives null rather than an exception.
            if (ParseAssistant.TryParseBooleanValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Integer

        //! Serializes array of ints to JSON string.
        public static string SerializeIntegerArray(int[] array)
        {
            // Null gives null; each element goes through SerializeInteger and is written unquoted.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeInteger(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of ints from JSON string.
        public static int[] DeserializeIntegerArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            int[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new int[0];
                }
                else
                {
                    // Elements are split on every comma before parsing. A lone 1,000 parses as
                    // 1000 under NumberStyles.Any, but inside an array it becomes the two elements
                    // 1 and 0. An element of null or unparseable text makes .Value throw
                    // InvalidOperationException.
                    string[] strings = arrayJson.Split(',');
                    array = new int[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeInteger(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes int value to JSON string.
        public static string SerializeInteger(int? value)
        {
            if (value == null)
                return "null";
            // No quotes are added, so the value appears as a bare JSON number.
            return value.Value.ToString();
        }

        //! Deserializes int value  from JSON string.
        public static int? DeserializeInteger(string valueJson)
        {
            // Null, empty input and the literal null give null.
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;
            
            int value = 0;
            // Parses through ParseAssistant with NumberStyles.Any and the invariant culture, so
            // 1,000 reads as 1000 and (5) as -5. Values outside the int range, or other
            // unparseable text, give null.
            if (ParseAssistant.TryParseIntegerValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Long

        //! Serializes array of longs to JSON string.
        public static string SerializeLongArray(long[] array)
        {
            // Null gives null; each element goes through SerializeLong.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeLong(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of longs from JSON string.
        public static long[] DeserializeLongArray(string arrayJson)
        {
            // Same rules as DeserializeIntegerArray: null-like input or input not starting with [
            // gives null, and a bad element throws from .Value.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            long[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new long[0];
                }
                else
                {
                    // Split on every comma, exactly as in DeserializeIntegerArray.
                    string[] strings = arrayJson.Split(',');
                    array = new long[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeLong(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes long value to JSON string.
        public static string SerializeLong(long? value)
        {
            if (value == null)
                return "null";
            // Written unquoted as a bare JSON number.
            return value.Value.ToString();
        }

        //! Deserializes long value from JSON string.
        public static long? DeserializeLong(string valueJson)
        {
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;
            
            long value = 0;
            // Same parsing as DeserializeInteger but over the long range, so 3000000000 is
            // accepted here while DeserializeInteger returns null for it.
            if (ParseAssistant.TryParseLongValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Decimal

        //! Serializes array of decimals to JSON string.
        public static string SerializeDecimalArray(decimal[] array)
        {
            // Null gives null; each element goes through SerializeDecimal.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeDecimal(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of decimals from JSON string.
        public static decimal[] DeserializeDecimalArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            decimal[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new decimal[0];
                }
                else
                {
                    // Split on every comma. SerializeDecimal writes with the invariant culture,
                    // which uses a dot separator and no grouping, so written elements contain no
                    // commas.
                    string[] strings = arrayJson.Split(',');
                    array = new decimal[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeDecimal(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes decimal value to JSON string.
        public static string SerializeDecimal(decimal? value)
        {
            if (value == null)
                return "null";
            // The invariant culture keeps the dot as decimal separator whatever the thread
            // culture, matching the invariant parse on the way back. Trailing zeros held by the
            // decimal are kept, so 1.50m is written as 1.50.
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }

        //! Deserializes decimal value from JSON string.
        public static decimal? DeserializeDecimal(string valueJson)
        {
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;
            
            decimal value = 0;
            // NumberStyles.Any also allows an exponent, so 1e2 reads as 100. Unparseable text
            // gives null.
            if (ParseAssistant.TryParseDecimalValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Double

        //! Serializes array of doubles to JSON string.
        public static string SerializeDoubleArray(double[] array)
        {
            // Null gives null; each element goes through SerializeDouble.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeDouble(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of doubles from JSON string.
        public static double[] DeserializeDoubleArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            double[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new double[0];
                }
                else
                {
                    // Split on every comma; a bad element makes .Value throw
                    // InvalidOperationException.
                    string[] strings = arrayJson.Split(',');
                    array = new double[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeDouble(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes double value to JSON string.
        public static string SerializeDouble(double? value)
        {
            if (value == null)
                return "null";
            // The invariant culture gives a dot separator and no grouping, so values stay free of
            // commas inside arrays.
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }

        //! Deserializes double value from JSON string.
        public static double? DeserializeDouble(string valueJson)
        {
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;
            
            double value = 0;
            // Unparseable text gives null rather than an exception.
            if (ParseAssistant.TryParseDoubleValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Float

        //! Serializes array of floats to JSON string.
        public static string SerializeFloatArray(float[] array)
        {
            // Null gives null; each element goes through SerializeFloat.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeFloat(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of floats from JSON string.
        public static float[] DeserializeFloatArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            float[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new float[0];
                }
                else
                {
                    // Split on every comma; a bad element makes .Value throw
                    // InvalidOperationException.
                    string[] strings = arrayJson.Split(',');
                    array = new float[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeFloat(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes float value to JSON string.
        public static string SerializeFloat(float? value)
        {
            if (value == null)
                return "null";
            // The invariant culture gives a dot separator, matching the invariant parse in
            // DeserializeFloat.
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }

        //! Deserializes float value from JSON string.
        public static float? DeserializeFloat(string valueJson)
        {
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;
            
            float value = 0;
            // Unparseable text gives null rather than an exception.
            if (ParseAssistant.TryParseFloatValue(valueJson, out value))
                return value;
            else
                return null;
        }
        #endregion

        #region Type Guid

        //! Serializes array of Guids to JSON string.
        public static string SerializeGuidArray(Guid[] array)
        {
            // Null gives null; each Guid is written quoted by SerializeGuid.
            if (array == null)
                return "null";
            
            string[] lines = new string[array.Length];
            for (int i = 0; i < array.Length; i++)
                lines[i] = SerializeGuid(array[i]);
            
            return "[" + string.Join(",", lines) + "]";
        }

        //! Deserializes array of Guids from JSON string.
        public static Guid[] DeserializeGuidArray(string arrayJson)
        {
            // Null, empty input, the literal null and text not starting with [ give null.
            if (string.IsNullOrEmpty(arrayJson))
                return null;
            
            arrayJson = arrayJson.Trim();
            if (arrayJson == "null")
                return null;
            
            Guid[] array = null;
            
            if (arrayJson[0] == '[')
            {
                arrayJson = arrayJson.Substring(1, arrayJson.Length - 2);
                if (string.IsNullOrEmpty(arrayJson))
                {
                    array = new Guid[0];
                }
                else
                {
                    // Split on every comma, which is safe for the dash-separated form
                    // SerializeGuid writes; an unquoted or bad element makes .Value throw.
                    string[] strings = arrayJson.Split(',');
                    array = new Guid[strings.Length];
                    
                    for (int i = 0; i < strings.Length; i++)
                        array[i] = DeserializeGuid(strings[i].Trim()).Value;
                }
            }
            
            return array;
        }

        //! Serializes Guid value to JSON string.
        public static string SerializeGuid(Guid? value)
        {
            // The default ToString format gives 32 hex digits in dash-separated groups, wrapped in
            // double quotes so the value is a JSON string.
            if (value == null)
                return "null";
            else
                return "\"" + value.Value.ToString() + "\"";
        }

        //! Deserializes Guid value from JSON string.
        public static Guid? DeserializeGuid(string valueJson)
        {
            if (string.IsNullOrEmpty(valueJson))
                return null;
            
            valueJson = valueJson.Trim();
            if (valueJson == "null")
                return null;

            Guid value = Guid.Empty;
            // The value must be quoted. DeserializeString returns null for a bare Guid,
            // Guid.TryParse then fails, and null is returned.
            if (Guid.TryParse(DeserializeString(valueJson), out value))
                return value;
            else
                return null;
        }
        #endregion

        #region JSON validity

        //! Trims quotation characters
        public static string TrimQuotes(string value)
        {
            // Strings of zero or one character are returned unchanged.
            if (value.Length > 1)
            {
                char chStart = value[0];
                char chEnd = value[value.Length - 1];
                // Both ends must hold the same quote character, so 'abc' and "abc" lose their
                // quotes while abc is left as it is. Escapes are not touched here.
                if (chStart == chEnd)
                {
                    if (chStart == '\'' || chStart == '\"')
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                }
            }
            return value;
        }

        //! Escapes special characters by adding back slashes
        public static string EscapeString(string text)
        {
            StringBuilder sb = new StringBuilder();

            // Marks the first index of a pending run of characters that need no escaping, or -1
            // when no run is open. A run is copied in one Append when an escaped character or the
            // end of the text is reached.
            int start = -1;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];

                // Control characters with no short escape in the switch below are written as
                // \u escapes too.
                if (c >= 0x7f || (c < 0x20 && "\b\f\n\r\t".IndexOf(c) < 0))
                {
                    // The pending run is flushed before the escape so the output keeps the input
                    // order.
                    if (start != -1)
                    {
                        sb.Append(text, start, i - start);
                        start = -1;
                    }
                    sb.Append(CharToUnicodeString(c));
                    continue;
                }
                // Double quote, backslash and slash get a backslash before them, and the five
                // control characters get their short letter forms. The single quote is not
                // escaped, so the output suits double-quoted strings.
                switch (c)
                {
                    case '\b':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\b");
                        break;
                    case '\f':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\f");
                        break;
                    case '\n':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\n");
                        break;
                    case '\r':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\r");
                        break;
                    case '\t':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\t");
                        break;
                    case '\"':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\\"");
                        break;
                    case '\\':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        sb.Append("\\\\");
                        break;
                    case '/':
                        if (start != -1)
                        {
                            sb.Append(text, start, i - start);
                            start = -1;
                        }
                        // Slash is written as \/, which UnescapeString reads back as /.
                        sb.Append("\\/");
                        break;
                    default:
                        // Any other character opens a run if none is open and is copied later
                        // together with the rest of the run.
                        if (start == -1)
                        {
                            start = i;
                        }
                        break;
                }
            }

            // Copies the run still open when the text ends.
            if (start != -1)
                sb.Append(text, start, text.Length - start);

            return sb.ToString();
        }

        //! Changes back escaped back slashes characters back to special characters
        public static string UnescapeString(string text)
        {
            StringBuilder sb = new StringBuilder();

            // Works as in EscapeString: the first index of a pending run of plain characters, or
            // -1.
            int start = -1;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\')
                {
                    // flush staged string
                    if (start != -1)
                    {
                        sb.Append(text, start, i - start);
                        start = -1;
                    }

                    // A lone backslash at the very end of the text is dropped.
                    if (i == text.Length - 1)
                        continue;

                    char cNext = text[i + 1];
                    // The letters b, f, n, r and t and the slash map back to their characters. Any
                    // other escaped character, including quotes and the backslash itself, is
                    // written as that character, so \q gives q.
                    switch (cNext)
                    {
                        case 'b':
                            sb.Append("\b");
                            break;
                        case 'f':
                            sb.Append("\f");
                            break;
                        case 'n':
                            sb.Append("\n");
                            break;
                        case 'r':
                            sb.Append("\r");
                            break;
                        case 't':
                            sb.Append("\t");
                            break;
                        case '/':
                            sb.Append("/");
                            break;
                        case 'u':
                            if (i < text.Length - 5)
                            {
                                sb.Append(UnicodeStringToChar(text.Substring(i, 6)).ToString());
                                i += 4;
                            }
                            else
                            {
                                sb.Append("u");
                            }
                            break;
                        case 'x':
                            // The two-digit form works the same way, so \x41 gives A with i moving
                            // past its two digits. A shorter tail writes just x.
                            if (i < text.Length - 3)
                            {
                                sb.Append(UnicodeStringToChar(text.Substring(i, 4)).ToString());
                                i += 2;
                            }
                            else
                            {
                                sb.Append("x");
                            }
                            break;
                        default:
                            sb.Append(cNext.ToString());
                            break;
                    }

                    // Skips the escape letter; the loop step then moves past it.
                    i++;
                }
                else
                {
                    if (start == -1)
                    {
                        start = i;
                    }
                }
            }

            // Copies the final run of plain characters.
            if (start != -1)
                sb.Append(text, start, text.Length - start);

            return sb.ToString();
        }

        //! Changes character to unicode string
        private static string CharToUnicodeString(int value)
        {
            char a = IntToHex((value >> 12) & 0xF);
            char b = IntToHex((value >> 8) & 0xF);
            char c = IntToHex((value >> 4) & 0xF);
            char d = IntToHex(value & 0xF);
            return "\\u" + a.ToString() + b.ToString() + c.ToString() + d.ToString();
        }

        //! Changes unicode string to character value
        private static char UnicodeStringToChar(string value)
        {
            if (value.Length < 2)
                throw new Exception("Unicode string has invalid length.");

            return (char)Convert.ToInt32(value.Substring(2), 16);
        }

        //! Changes int to char hex
        private static char IntToHex(int value)
        {
            // Values 0 to 9 map to the digits 0 to 9 by adding 0x30, and 10 to 15 map to lowercase
            // a to f, so 10 gives a. Callers here only pass masked values from 0 to 15.
            if (value <= 9)
                return (char)(value + 0x30);
            else
                return (char)(value - 0xA + 0x61);
        }

        //! Returns true if string is valid encoded JSON string
        public static bool IsValidJson(string json)
        {
            // Returns what CheckString reports for the text, using a new checker on each call.
            JsonChecker checker = new JsonChecker();
            return checker.CheckString(json); 
        }
        #endregion


    }//class
}//ns
