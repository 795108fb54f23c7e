// Stand-in for Polenter's SharpSerializer, which the analytics SDK stores its command queue with: a value, or an
// array of values, written as JSON with each value's type beside it.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        class Entry
        {
            public string Type { get; set; }
            public JsonElement? Value { get; set; }
            public Entry[] Items { get; set; }
        }

        static Entry Write(object data)
        {
            if (data is object[] items) return new Entry { Items = items.Select(Write).ToArray() };
            return new Entry { Type = data.GetType().AssemblyQualifiedName, Value = JsonSerializer.SerializeToElement(data, data.GetType()) };
        }

        static object Read(Entry entry)
        {
            if (entry.Items != null) return entry.Items.Select(Read).ToArray();
            return entry.Value.Value.Deserialize(Type.GetType(entry.Type, true));
        }

        public void Serialize(object data, Stream stream) { JsonSerializer.Serialize(stream, Write(data)); }

        public object Deserialize(Stream stream) { return Read(JsonSerializer.Deserialize<Entry>(stream)); }
    }
}
