/*
 * Loads hint text arrays from resources, one default set and one set per GameMode, and serves
 * hints from them either at random or by index. Loading happens once in the constructor. Each
 * mode's array is its own hints followed by the default hints, and a mode with no file of its own
 * falls back to the default set at lookup time. Any failed lookup returns Hint.ErrorHint.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DataManagement;

public class HintsDataManager : XMLResourcesDataManager
{
    public static readonly string defaultHintsFileName = "default";

    private readonly string resourcePath = "Hints/";
    private readonly string hintsFileAppendix = "Hints";

    /// <summary>
    /// Indexes are positions in these merged arrays, so the same index gives the same hint only
    /// while the resource files stay unchanged.
    /// </summary>
    private Dictionary<GameMode, string[]> hintsModeData;
    private string[] defaultHintsData;

    public HintsDataManager() : base()
    {
        LoadAllHints();
    }

    public Hint GetRandomDefaultHint()
    {
        return GetRandomHint(defaultHintsData);
    }

    public Hint GetRandomHint(GameMode gameMode)
    {
        string[] hints;
        if (hintsModeData.TryGetValue(gameMode, out hints))
        {
            return GetRandomHint(hints);
        }
        else
        {
            return GetRandomHint(defaultHintsData);
        }
    }

    private Hint GetRandomHint(string[] hints)
    {
        if (hints != null && hints.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so the index always falls between
            // 0 and Length - 1.
            int hintIndex = UnityEngine.Random.Range(0, hints.Length);
            return GetHint(hints, hintIndex);
        }
        else
        {
            return Hint.ErrorHint;
        }
    }

    public Hint GetHint(string[] hints, int hintIndex)
    {
        // An index equal to the length or below zero falls through to ErrorHint; for a set of 3,
        // index 3 returns the error hint.
        if (hints != null && hints.Length > 0 && hintIndex >= 0 && hints.Length > hintIndex)
        {
            return new Hint(hintIndex, hints[hintIndex]);
        }
        else
        {
            return Hint.ErrorHint;
        }
    }

    public Hint GetHint(GameMode gameMode, int hintIndex)
    {
        string[] hints;
        if (hintsModeData.TryGetValue(gameMode, out hints))
        {
            return GetHint(hints, hintIndex);
        }
        else
        {
			return GetHint(defaultHintsData, hintIndex);
        }
    }

    private void LoadAllHints()
    {
        hintsModeData = new Dictionary<GameMode, string[]>();
        defaultHintsData = LoadHintSet(defaultHintsFileName);
        // Every GameMode value is tried, and a missing file for a mode is allowed.
        foreach (var mode in Enum.GetValues(typeof(GameMode)))
        {
            var gameMode = (GameMode)mode;
            var loadedData = LoadHintSet(gameMode.ToString());
            // A mode gets no entry when its own file is missing and a default set exists, so
            // lookups for it fall back to defaultHintsData.
            if (loadedData != null || defaultHintsData != null)
            {
                if (defaultHintsData == null)
                {
                    hintsModeData[gameMode] = loadedData;
                }
                else if (loadedData != null)
                {
                    // The defaults are appended after the mode's own hints: with 3 mode hints and
                    // 5 defaults the array grows to 8, and index 4 holds default hint 1.
                    int prevLength = loadedData.Length;
                    Array.Resize<string>(ref loadedData, prevLength + defaultHintsData.Length);
                    Array.Copy(defaultHintsData, 0, loadedData, prevLength, defaultHintsData.Length);
                    hintsModeData[gameMode] = loadedData;
                }
            }
        }
    }

    public string[] LoadHintSet(string fileName)
    {
        return LoadData<string[]>(GetFilePath(fileName));
    }

    private string GetFilePath(string fileName)
    {
        // The prefix and suffix wrap the name, so the default set is read from
        // "Hints/defaultHints" and each mode from "Hints/" + its name + "Hints".
        return resourcePath + fileName + hintsFileAppendix;
    }
}
