/*
 * Adds batch retrieval to a persistent command queue, handing out up to a fixed number of queued
 * items per call.
 */
using System;
using System.Collections.Generic;
using Polenter.Serialization;

namespace Infinario.Storage
{
    public class PersistentBulkCommandQueue: PersistentCommandQueue
    {
        private int BulkSize;

        public PersistentBulkCommandQueue(string name, int bulkSize)
            : base(1024*1024, name)
        {
            BulkSize = bulkSize;
        }

        public List<object> BulkDequeue(bool peek = true)
        {
            // Caps the batch at what is queued: with 3 elements and BulkSize 10, only 3 are
            // requested.
            int size = Math.Min(ElementCount, BulkSize);
            return MultiDequeue(size, peek);
        }
    }
}
