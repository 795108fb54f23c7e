/*
 * A ScriptableObject asset that stores hint data for many levels.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Hints
{
    public class LevelHintAsset : ScriptableObject
    {
        public List<LevelHint> levelHints = new List<LevelHint>();
    }
}
