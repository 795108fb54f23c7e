// Stand-in for the analytics SDK's persistent command queue (Infinario.Storage): commands kept in order in a
// file under the persistent data path, so that they outlive the app until they are sent. The queue holds at
// most maxSize commands; beyond that the oldest are dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Polenter.Serialization;
using UnityEngine;

namespace Infinario.Storage
{
    public class PersistentCommandQueue
    {
        readonly int maxSize;
        readonly string path;
        readonly SharpSerializer serializer = new SharpSerializer();
        List<object> items;

        public PersistentCommandQueue(int maxSize, string name)
        {
            this.maxSize = maxSize;
            path = Path.Combine(Application.persistentDataPath, name + ".queue");
            items = new List<object>();
            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                    items = ((object[])serializer.Deserialize(stream)).ToList();
            }
        }

        public int ElementCount { get { return items.Count; } }

        public void Enqueue(object command)
        {
            items.Add(command);
            if (items.Count > maxSize) items.RemoveRange(0, items.Count - maxSize);
            Save();
        }

        /// <summary>The first count commands; with peek they stay in the queue.</summary>
        public List<object> MultiDequeue(int count, bool peek)
        {
            List<object> taken = items.Take(count).ToList();
            if (!peek)
            {
                items.RemoveRange(0, taken.Count);
                Save();
            }
            return taken;
        }

        void Save()
        {
            using (FileStream stream = File.Create(path))
                serializer.Serialize(items.ToArray(), stream);
        }
    }
}
