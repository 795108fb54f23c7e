using UnityEngine;
using System;
using System.Collections.Generic;

public class exSpriteFontLayout : MonoBehaviour
{
	#region public variables 
	
	public float MaxWidth = 400f;
	
	public float MaxHeight = 150f;
	
	public exSpriteFont SpriteFont;
	
	public float initialScale;
	
	public int maxRows;
	#endregion
	
	#region private variables 
	
	private int rows;
			
	#endregion
	
	#region public properties 
	
	public int Rows
	{
		get { return rows; }
	}
	
	#endregion
	
	
	void Start ()
	{
		if (SpriteFont == null)
		{
			SpriteFont = GetComponent<exSpriteFont>();
		}
		
		// Wrapping inserts "\n", which only shows as line breaks when multiline is on.
		if (!SpriteFont.useMultiline)
		{
			SpriteFont.useMultiline = true;
		}
		
		// The x scale at start is the base that SetFontScale shrinks from.
		this.initialScale = SpriteFont.scale.x;
	}
	
	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value> The text to be displayed. </value>
	public string text
	{
		get { return SpriteFont.text; }
		set
		{
			SetText(value);
		}
	}
	
	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="aText"> The text to be displayed. </param>
	/// <remarks>
	/// <para> Your text will wrap at the MaxWidth value. </para>
	/// </remarks>
	public void SetText(string aText)
	{
		SetText(aText, false);
	}
	
	/// <summary>
	/// changeScale is not read here.
	/// </summary>
	public void SetText(string aText, bool changeScale)
	{	
		// Set the sprite text
		SpriteFont.text = aText;
		
		// Recalculate the geometry and UV's for this plane
		SpriteFont.Commit();
		
		// Variables for controlling wrapping
		float currentWidth = 0f;
		// Counts characters across the whole text, including the trailing spaces added below, so
		// it must match the index of each glyph in the committed text.
		int currentCharIndex = 0;
		string currentRow = string.Empty;
		
		// Split the text into words
		string[] words = aText.Split(new char[] {' '});
		
		List<string> rows = new List<string>();
		
		// Cycle through the words
		for (int i = 0; i < words.Length; i++)
		{
			string currentWord = words[i] as string;
			
			// Will the word width exceed the MaxWidth?
			float currentWordWidth = 0f;
			
			// Every word except the last keeps its space, so widths match the glyphs that were
			// committed.
			if (i < words.Length - 1)
			{
				currentWord += " ";
			}
			
			for (int j = 0; j < currentWord.Length; j++)
			{
				// Get the character rect from the sprite font
				currentWordWidth += SpriteFont.GetCharRect(currentCharIndex).width;
				currentCharIndex++;
			}
			
			// A word wider than MaxWidth still goes on a row of its own; a row is broken only
			// when it already holds a word.
			if (currentWidth + currentWordWidth > MaxWidth && currentRow != string.Empty)
			{
				// Start a new line
				rows.Add(currentRow);
				currentRow = string.Empty;
				currentWidth = 0f;
			}
			
			// Add the word to the new row
			currentRow += currentWord;
			
			currentWidth += currentWordWidth;
			
			if (i == words.Length - 1)
			{
				rows.Add(currentRow);
			}
		}
		
		// Empty text still gives one row.
		this.rows = rows.Count;
		
		string display = string.Empty;
		
		for (int i = 0; i < rows.Count; i++)
		{
			string aRow = (i != rows.Count - 1) ? rows[i] + "\n" : rows[i];
			display += aRow;
		}
		
		SpriteFont.text = display;
		SpriteFont.Commit();
	}
	
	public Vector2 SetFontScale()
	{
		if(rows > maxRows)
		{
			// Shrinks in proportion: initial scale 1 with maxRows 2 and 4 rows gives 0.5.
			float newScale = (this.initialScale*maxRows)/this.rows;
			
			return new Vector2(newScale, newScale);
		} else {
			return new Vector2(this.initialScale, this.initialScale);
		}
	}
}
