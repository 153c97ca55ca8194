// Stand-in for Grasshopper's SDK (GH_IO): the chunk writer and reader a component saves into, and an in-memory chunk.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        GH_IWriter CreateChunk(string name);

        void SetInt32(string itemName, int value);

        void SetString(string itemName, string value);
    }

    public interface GH_IReader
    {
        // The child chunk of that name, or null.
        GH_IReader FindChunk(string name);

        int GetInt32(string itemName);

        string GetString(string itemName);
    }

    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        private readonly Dictionary<string, GH_LooseChunk> _chunks = new Dictionary<string, GH_LooseChunk>();

        // The name is what the chunk is known by in its parent; the stand-in keeps it there only.
        public GH_LooseChunk(string name)
        {
        }

        public GH_IWriter CreateChunk(string name)
        {
            var chunk = new GH_LooseChunk(name);
            _chunks[name] = chunk;
            return chunk;
        }

        public GH_IReader FindChunk(string name)
        {
            return _chunks.TryGetValue(name, out GH_LooseChunk chunk) ? chunk : null;
        }

        public void SetInt32(string itemName, int value)
        {
            _items[itemName] = value;
        }

        public void SetString(string itemName, string value)
        {
            _items[itemName] = value;
        }

        public int GetInt32(string itemName)
        {
            return (int)_items[itemName];
        }

        public string GetString(string itemName)
        {
            return (string)_items[itemName];
        }
    }
}
