/*
 * Serializable pairing of a game item id with a quantity for a pack.
 */
using UnityEngine;
using System;

namespace IAP
{
    [Serializable]
    public class IAPGameItemPackData
    {
        public GameItemID itemID;
        public int count;
    }
}
