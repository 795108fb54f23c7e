/*
 * Holds the state for showing level hints in a bordered text box. That state covers the per-level
 * hint list, a queue of hints waiting to be shown, flags for loading and display, the fields for a
 * letter-by-letter typing animation and sounds. It also holds a table that maps each hint type to
 * an icon. Other code reaches the single instance through Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Hints
{
    public class HintsManager : MonoBehaviour
    {
        [HideInInspector]
        public List<LevelHint.Hints> levelHints = new List<LevelHint.Hints>();
        private Queue<LevelHint.Hints> hintsQueue = new Queue<LevelHint.Hints>();
        private int levelLoadedHintID = -2, gameStartedHintID = -1;
        public GameObjectAnimation hintBorder;
        public exSpriteFont hintBorderText;

        [HideInInspector]
        public bool areHintsLoaded, showHintIsRunning, hintBorderOpened;
        private LevelHintAsset hintAsset;
        private bool isGameStartedHint;

        public bool skipTextBox;

        #region  Text animations

        private bool _typingAnimIsRunning;
        private string _typingAnimText;
        private string _typingAnim_tx;
        private int _typingAnim_numOfLettersInLine;

        private exSpriteFont _spriteToTypingAnim;
        private float typingSpeed;
        private int maxNumOfLettersInLine = 24;
        #endregion

        public AudioClip[] sounds;
        private AudioSource audioSource;

        /// <summary>
        /// Serializable so the hint-type to icon pairs can be edited in the inspector as a list.
        /// </summary>
        [System.Serializable]
        public class HintIcon
        {
            public LevelHint.HintType hintType;
            public GameObject icon;
        }

        public List<HintIcon> icons = new List<HintIcon>();

        private static HintsManager instance;

        public static HintsManager Instance
        {
            get
            {
                // The scene is searched only while no instance is cached; if none exists the
                // getter returns null and searches again on the next call.
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(HintsManager)) as HintsManager;
                }
                return instance;
            }
        }
    }
}
