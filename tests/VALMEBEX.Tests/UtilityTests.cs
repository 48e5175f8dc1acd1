/*
 * Checks the library's small helpers with fixed inputs and known outputs: hex, binary and
 * network-order byte conversion, parsing, string and math helpers, the splitter, SHA-1 and Base64,
 * byte and integer collections with their streams, the random source, wildcard replacement, and
 * two timing helpers. Each test stands alone and uses no network.
 */
using System;
using System.Threading;
using Xunit;

namespace VALMEBEX.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void BitAssistantConvertsAndCompares()
        {
            Assert.Equal("0aff", BitAssistant.GetHexString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal(new byte[] { 0xFF, 0x01 }, BitAssistant.GetHexBytes("Ff01"));
            // 'abc' has an odd number of hex digits, and the expected result is an empty array
            // rather than an exception.
            Assert.Empty(BitAssistant.GetHexBytes("abc"));
            Assert.Equal("00000101", BitAssistant.GetBinaryString(new byte[] { 5 }));
            // -8 is 0xFFFFFFF8, and shifting it right by one with zero fill gives 0x7FFFFFFC,
            // unlike C#'s sign-extending >> on int.
            Assert.Equal(0x7FFFFFFC, BitAssistant.RightShiftInteger(-8, 1));
            Assert.True(BitAssistant.SequencesAreEqualConstantTime(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
            // The second array is shorter than the length 2 being compared, and the result is
            // false rather than an exception.
            Assert.False(BitAssistant.SequencesAreEqual(new byte[] { 1, 2 }, 0, new byte[] { 1 }, 0, 2));
            Assert.Equal(1.5f, BitAssistant.ToFloatNetwork(BitAssistant.GetFloatBytesNetwork(1.5f), 0));
            // 256 is 0x00000100, written with the most significant byte first.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, BitAssistant.GetIntegerBytesNetwork(256));
        }

        [Fact]
        public void AssistantsParseAndCompute()
        {
            Assert.Equal(1000, ParseAssistant.ParseIntegerValue("1,000"));
            int value;
            Assert.False(ParseAssistant.TryParseIntegerValue("", out value));
            // This is larger than int.MaxValue (2147483647), so TryParse returns false rather than
            // overflowing.
            Assert.False(ParseAssistant.TryParseIntegerValue("99999999999", out value));
            Assert.Equal(2.5, ParseAssistant.ParseDoubleValue("2.5"));
            Assert.True(ParseAssistant.ParseBooleanValue(" TRUE "));
            // Assert.Throws needs exactly Exception, not a subclass of it.
            Assert.Throws<Exception>(() => ParseAssistant.ParseGuidValue(null));
            Assert.True(StringAssistant.IsNullOrWhiteSpace(" \t"));
            Assert.Equal(new[] { "b", "c" }, StringAssistant.SubArray(new[] { "a", "b", "c" }, 1));
            Assert.Equal(5, MathAssistant.Max(2, 5));
            Assert.Equal(-3L, MathAssistant.Min(-3L, 4L));
            Assert.Equal(3.0, MathAssistant.Sqrt(9));
        }

        [Fact]
        public void SplitterHandlesPartialDelimiterMatches()
        {
            // In 'xaaby' the first 'a' starts a partial match that fails at the second 'a'; the
            // splitter must restart there, find 'ab' at index 2 and leave 'xa' and 'y'.
            Assert.Equal(new[] { "xa", "y" }, Splitter.Split("xaaby", "ab"));
            // Adjacent and trailing delimiters produce empty strings.
            Assert.Equal(new[] { "a", "", "b", "" }, Splitter.Split("a,,b,", ","));
            // For 'aaaab' with 'aab', the match starts at index 2 rather than 0, which gives 'aa'
            // and an empty trailing part.
            Assert.Equal(new[] { "aa", "" }, Splitter.Split("aaaab", "aab"));
            // An empty delimiter returns the input whole.
            Assert.Equal(new[] { "s" }, Splitter.Split("s", ""));
            Assert.Throws<Exception>(() => Splitter.Split(null, ","));
        }

        [Fact]
        public void CryptoHashesAndCodesBase64()
        {
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", BitAssistant.GetHexString(Crypto.Sha1Hash("abc")));
            Assert.Equal("AQID", Crypto.Base64Encode(new byte[] { 1, 2, 3 }));
            // 'AQI' has three characters, not a multiple of four, so decoding yields null rather
            // than throwing.
            Assert.Null(Crypto.Base64Decode("AQI"));
            byte[] decoded;
            Assert.True(Crypto.TryBase64Decode("AQIDBA==", out decoded));
            Assert.Equal(4, decoded.Length);
        }

        [Fact]
        public void CollectionsMapsAndStreams()
        {
            ByteCollection bytes = new ByteCollection(new byte[] { 1, 2 });
            // Adding the collection to itself turns {1,2} into {1,2,1,2}, and the insert then puts
            // 9 at index 1.
            bytes.AddRange(bytes);
            bytes.InsertRange(1, new byte[] { 9 });
            Assert.Equal(new byte[] { 1, 9, 2, 1, 2 }, bytes.ToArray());
            Assert.Equal(new byte[] { 9, 2 }, bytes.GetRange(1, 2));

            IntegerCollection integers = new IntegerCollection();
            integers.Add(4);
            Assert.Equal(4, integers.Get(0));
            StringMapCheck();

            ByteInputStream input = new ByteInputStream(new byte[] { 1, 2, 3 });
            Assert.Equal(1, input.Read());
            // The mark is at position 1. Skip(5) can skip only the two remaining bytes and returns
            // that count, so the next Read gives -1; Reset goes back to the mark, so Read gives 2.
            input.Mark();
            Assert.Equal(2, input.Skip(5));
            Assert.Equal(-1, input.Read());
            input.Reset();
            Assert.Equal(2, input.Read());

            ByteOutputStream output = new ByteOutputStream();
            output.Write(7);
            // Offset 1 and count 2 take {2,3} from the source.
            output.WriteBuffer(new byte[] { 1, 2, 3 }, 1, 2);
            Assert.Equal(new byte[] { 7, 2, 3 }, output.ToArray());
        }

        private static void StringMapCheck()
        {
            IntegerMap map = new IntegerMap();
            map["a"] = 1;
            // Add throws on a key that already exists, even though the indexer set that key
            // without complaint.
            Assert.Throws<ArgumentException>(() => map.Add("a", 2));
        }

        [Fact]
        public void RandomizerStaysInRange()
        {
            Randomizer randomizer = new Randomizer();
            for (int i = 0; i < 1000; i++)
            {
                // The upper bound is exclusive, so Next(5, 8) gives 5 to 7 and Next(3) gives 0 to
                // 2.
                int n = randomizer.Next(5, 8);
                Assert.InRange(n, 5, 7);
                Assert.InRange(randomizer.Next(3), 0, 2);
                double d = randomizer.NextDouble();
                Assert.True(d >= 0 && d < 1);
            }
            string s = randomizer.RandomString(32);
            Assert.Equal(32, s.Length);
            Assert.Matches("^[A-Za-z0-9]+$", s);
            byte[] buffer = new byte[64];
            randomizer.NextBytes(buffer);
            // Sixty-four random bytes that are all zero is practically impossible, so at least one
            // nonzero byte is expected.
            Assert.Contains(buffer, (b) => b != 0);
            // Each * becomes exactly one lowercase letter, as the pattern requires.
            Assert.Matches("^http://[a-z]\\.example/[a-z]$", HttpTransfer.ReplaceWildcards("http://*.example/*"));
        }

        [Fact]
        public void DeferrerCallsBackOnTheSameThreadAfterTheTimeout()
        {
            int thread = Thread.CurrentThread.ManagedThreadId;
            ManagedStopwatch stopwatch = new ManagedStopwatch();
            stopwatch.Start();
            object seen = null;
            // Defer runs the callback on the calling thread and returns only after it has run, so
            // seen is already set when Defer returns.
            Deferrer.Defer((state) => { seen = state; Assert.Equal(thread, Thread.CurrentThread.ManagedThreadId); }, 50, "s");
            stopwatch.Stop();
            Assert.Equal("s", seen);
            // Ticks times 1000 divided by Frequency gives milliseconds; 45 leaves a small margin
            // below the 50 ms delay.
            Assert.True(stopwatch.ElapsedTicks * 1000 / ManagedStopwatch.Frequency >= 45);
        }

        [Fact]
        public void TimeoutTimerFiresOnceUnlessStopped()
        {
            ManualResetEventSlim fired = new ManualResetEventSlim();
            TimeoutTimer timer = new TimeoutTimer((state) => fired.Set(), null);
            timer.Start(20);
            // Starting a timer that is already started throws.
            Assert.Throws<Exception>(() => timer.Start(20));
            Assert.True(fired.Wait(5000));
            // Stop returns false once the timer has already fired.
            Assert.False(timer.Stop());

            // This callback would reset the event the first timer set. Stop returning true and the
            // event still being set after 300 ms show that the callback never ran.
            TimeoutTimer stopped = new TimeoutTimer((state) => fired.Reset(), null);
            stopped.Start(200);
            Assert.True(stopped.Stop());
            Thread.Sleep(300);
            Assert.True(fired.IsSet);
        }
    }
}
