/*
 * Serializable hint data for one level: its name and a list of hints, each with text, an id and a
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Hints
{

    [System.Serializable]
    public class LevelHint
    {
        [System.Serializable]
        public class Hints
        {
            public string hint_text;
            public int hint_id;
            public HintType hintType;
        }

        public enum HintType
        {
            None = 0,
            Info,
        }

        public string levelName;
        public List<Hints> hints = new List<Hints>();

        public LevelHint()
        {
            // New entries start with this placeholder level name until it is edited.
            levelName = "level00";
        }

    }
}
