/*
 * Tests for the VALMEBEX data helpers: byte conversion and image-plane transforms in Binary, a
 * file-backed stream reading and writing each integer width in either byte order, and the JSON
 * tools. Person shows how the Serializer is driven. A write callback fills a key-to-JSON
 * dictionary, and a read callback is handed one key and value at a time to set the matching
 * property. Validation cases list JSON that IsValidJson must accept or reject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace VALMEBEX.Tests
{
    public class BinaryTests
    {
        [Fact]
        public void SelfTestPasses()
        {
            // The built-in self-test passes when it returns without throwing.
            Binary.Test();
        }

        [Fact]
        public void ConversionsRoundTripSixtyFourBits()
        {
            Assert.Equal(0x0102030405060708L, Binary.FromBytes64(Binary.ToBytes64(0x0102030405060708L, true), 0, true));
        }

        [Fact]
        public void InterleaveTransformWithStrideZeroHasNoGap()
        {
            byte[] received = new byte[12];
            // The input is read as two 3×2 planes, [1,2,3][4,5,6] and [11..66]. Rotating 270 gives
            // 2×3 rows [3,6][2,5][1,4], which are interleaved byte by byte with the second plane's
            // rows.
            Binary.InterleaveTransform(new byte[] { 1, 2, 3, 4, 5, 6, 11, 22, 33, 44, 55, 66 }, received, 3, 2, 0, 270);
            Assert.Equal(new byte[] { 3, 33, 6, 66, 2, 22, 5, 55, 1, 11, 4, 44 }, received);
        }

        [Fact]
        public void TransformWritesFromOutputStart()
        {
            byte[] received = new byte[6];
            // Reading starts at offset 2, skipping the two 9s. The 3×2 block [1,2,3][4,5,6]
            // rotated 90 becomes rows [4,1][5,2][6,3], written from output index 0.
            Binary.Transform(new byte[] { 9, 9, 1, 2, 3, 4, 5, 6 }, 2, received, 0, 3, 2, 3, 90);
            Assert.Equal(new byte[] { 4, 1, 5, 2, 6, 3 }, received);
        }

        [Fact]
        public void DeinterleaveReadsLengthBytesFromInputStart()
        {
            byte[] received = new byte[6];
            // From offset 2, six bytes are read as pairs (1,11)(2,22)(3,33). The firsts are
            // written, then the seconds.
            Binary.Deinterleave(new byte[] { 9, 9, 1, 11, 2, 22, 3, 33 }, 2, received, 0, 6, false);
            Assert.Equal(new byte[] { 1, 2, 3, 11, 22, 33 }, received);
        }

        [Fact]
        public void TooSmallOutputIsLoggedAndLeftAlone()
        {
            byte[] received = new byte[2];
            // The output is two bytes but four are needed, so the call logs the problem and leaves
            // the output all zeros without throwing.
            Binary.Interleave(new byte[] { 1, 2, 3, 4 }, 0, received, 0, 4);
            Assert.Equal(new byte[2], received);
        }
    }

    public class FileStreamTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test case, so each case gets its own temp file,
        /// which Dispose deletes.
        /// </summary>
        private readonly string _Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose() { System.IO.File.Delete(_Path); }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WritesAndReadsEveryWidthOverFile(bool littleEndian)
        {
            FileStream writer = new FileStream(new File(_Path)) { LittleEndian = littleEndian };
            writer.Write8(0xAB);
            writer.Write16(0x1234);
            writer.Write24(0x123456);
            writer.Write32(0x89ABCDEF);
            writer.Write40(0x0102030405);
            writer.Write48(0x010203040506);
            writer.Write56(0x01020304050607);
            // Writing -2 and reading it back shows the 64-bit value keeps its sign.
            writer.Write64(-2);
            // WriteOpaque16 writes a 16-bit length, then the bytes, and ReadOpaque16 reads both
            // back.
            writer.WriteOpaque16(new byte[] { 5, 6, 7 });
            writer.Write16(0);
            // This overwrites the 0x1234 written at position 1, just after the first byte, so the
            // first 16-bit read gives 0x4321.
            writer.Write16To(1, 0x4321);

            FileStream reader = new FileStream(new File(_Path)) { LittleEndian = littleEndian };
            Assert.Equal(0xAB, reader.Read8());
            Assert.Equal(0x4321, reader.Read16());
            Assert.Equal(0x123456, reader.Read24());
            Assert.Equal(0x89ABCDEF, reader.Read32());
            Assert.Equal(0x0102030405, reader.Read40());
            Assert.Equal(0x010203040506, reader.Read48());
            Assert.Equal(0x01020304050607, reader.Read56());
            Assert.Equal(-2, reader.Read64());
            Assert.Equal(new byte[] { 5, 6, 7 }, reader.ReadOpaque16());
            // Only the trailing two-byte zero is left, so Read(10) returns two bytes. A further
            // Read16 at the end of the file throws.
            Assert.Equal(2, reader.Read(10).Length);
            Assert.Throws<Exception>(() => reader.Read16());
        }
    }

    public class Person : Serializable
    {
        public string Name { get; set; }
        public int? Age { get; set; }
        public string[] Tags { get; set; }

        public static void Write(Person p, Dictionary<string, string> json)
        {
            json["name"] = Serializer.SerializeString(p.Name);
            json["age"] = Serializer.SerializeInteger(p.Age);
            json["tags"] = Serializer.SerializeStringArray(p.Tags);
        }

        /// <summary>
        /// Called once per key. Keys with no matching branch are ignored.
        /// </summary>
        public static void Read(Person p, string key, string valueJson)
        {
            if (key == "name") p.Name = Serializer.DeserializeString(valueJson);
            if (key == "age") p.Age = Serializer.DeserializeInteger(valueJson);
            if (key == "tags") p.Tags = Serializer.DeserializeStringArray(valueJson);
        }
    }

    public class JsonTests
    {
        [Fact]
        public void SerializerRoundTripsObjectsArraysAndEscapes()
        {
            Person ann = new Person { Name = "Ann \"A\" / é\n{x:1}", Age = 3, Tags = new[] { "a", "b" } };
            string json = Serializer.SerializeObject(ann, Person.Write);
            Assert.Equal("{\"name\":\"Ann \\\"A\\\" \\/ \\u00e9\\n{x:1}\",\"age\":3,\"tags\":[\"a\",\"b\"]}", json);
            Assert.True(Serializer.IsValidJson(json));

            Person back = Serializer.DeserializeObject(json, () => new Person(), Person.Read);
            Assert.Equal(ann.Name, back.Name);
            Assert.Equal(3, back.Age);
            Assert.Equal(new[] { "a", "b" }, back.Tags);
            // A comma inside an element survives the array round trip.
            Assert.Equal(new[] { "a,b", "c" }, Serializer.DeserializeStringArray(Serializer.SerializeStringArray(new[] { "a,b", "c" })));

            string array = Serializer.SerializeObjectArrayFast(new[] { ann, new Person { Name = "Bo" } }, Person.Write);
            List<Person> people = Serializer.DeserializeObjectArrayFast(array, () => new Person(), Person.Read);
            Assert.Equal(new[] { ann.Name, "Bo" }, new[] { people[0].Name, people[1].Name });
            // A missing Age comes back as null.
            Assert.Null(people[1].Age);
            Assert.Equal(array, Serializer.SerializeObjectArrayFast(people.ToArray(), (p, d) => d["changed"] = "1"));

            // The JSON text "null" yields a null object.
            Assert.Null(Serializer.DeserializeObject<Person>("null", () => new Person(), Person.Read));
            Assert.Equal(new[] { 1.5, -2 }, Serializer.DeserializeDoubleArray(Serializer.SerializeDoubleArray(new[] { 1.5, -2 })));
            Assert.Equal("[true,false]", Serializer.SerializeBooleanArray(new[] { true, false }));
        }

        [Theory]
        [InlineData("{\"a\":[1,-2.5e+3,true,false,null,\"x\\u0041\"],\"b\":{}}", true)]
        [InlineData(" [ ] ", true)]
        [InlineData("\"text\"", true)]
        [InlineData("{\"a\":1,}", false)]
        [InlineData("{a:1}", false)]
        [InlineData("[1 2]", false)]
        [InlineData("{\"a\":1}}", false)]
        [InlineData("\"open", false)]
        [InlineData("\"bad \\q escape\"", false)]
        [InlineData("01", false)]
        [InlineData("[tru]", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsValidJsonChecksStructure(string json, bool valid)
        {
            Assert.Equal(valid, Serializer.IsValidJson(json));
        }

        [Fact]
        public void JsonLiteParsesAndWritesCompactJson()
        {
            // Whitespace around the array is accepted and the output is compact.
            Assert.Equal("[2]", JsonLite.Serialize(JsonLite.DeserializeArray(" [2] ")));
            // Asking DeserializeArray for an object throws InvalidCastException, and truncated
            // input throws.
            Assert.Throws<InvalidCastException>(() => JsonLite.DeserializeArray("{}"));
            Assert.ThrowsAny<Exception>(() => JsonLite.Deserialize("{\"a\":"));
        }
    }
}
