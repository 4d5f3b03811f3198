/*
 * Loads a language's text resource into a table keyed by ID and serves lookups. ReadFile splits
 * the file on CRLF; a header line such as [OK] starts an entry, and the lines after it, up to the
 * next line starting with [, form its text. IDs are stored upper-cased and GetText upper-cases the
 * key, so lookups ignore case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextManager
{
	public const string NEWLINE = "\r\n";
	
	private Dictionary<string, TextCoreItem> textList;
	
	public TextManager()
	{
		
	}
	
	public void Refresh()
	{
		ReadFile( Globals.GetLanguageString() );
		
		Globals.UpdateAllLocalizedText();
	}
	
	public void ReadFile(string file)
	{
		string[] lines = null;
		string line = string.Empty;
		
		TextCoreItem textCoreItem = null;
		
		TextAsset myFile = Resources.Load<TextAsset>("text/" + file);
		lines = myFile.text.Split( new[] { NEWLINE }, StringSplitOptions.None );
		
		int lineIndex = 0;
		int lastLineIndex = lines.GetUpperBound(0);
		textList = new Dictionary<string, TextCoreItem>(lines.Length / 2 + 10);
		
		while ( lineIndex < lastLineIndex )
		{
			textCoreItem = new TextCoreItem();
			
			line = lines[lineIndex];
			// Strips the first and last character, so [Ok] becomes OK; a header shorter than two
			// characters throws.
			textCoreItem.ID = line.Substring(1, line.Length - 2 ).ToUpper();
			lineIndex++;
			
			line = lines[lineIndex];
			while ( !line.StartsWith("[") )
			{
				// Lines are rejoined with CRLF. Leading blank lines add nothing, and trailing ones
				// are trimmed below.
				if ( textCoreItem.text != string.Empty )
				{
					textCoreItem.text = textCoreItem.text + NEWLINE;
				}
				textCoreItem.text = textCoreItem.text + line;
				
				lineIndex++;
				if ( lineIndex > lastLineIndex )
				{
					line = string.Empty;
					break;
				}
				
				line = lines[lineIndex];
			}
			
			while ( textCoreItem.text.EndsWith("\r") || textCoreItem.text.EndsWith("\n") )
			{
				textCoreItem.text = textCoreItem.text.Remove( textCoreItem.text.Length - 1 );
			}
			
			// A duplicate ID makes Add throw.
			textList.Add( textCoreItem.ID, textCoreItem );
		}
	}
	
	public string GetText(string ID, string requireLastCharacter = "")
	{
		TextCoreItem textCoreItem = null;
		
		try
		{
			textCoreItem = textList[ID.ToUpper()];
		}
		catch
		{
			Globals.Log("Missing Text ID: " + ID);
		}
		
		if ( textCoreItem != null )
		{
			string result = textCoreItem.text.Replace("{", "^c").Replace("}", string.Empty);
			// For example, text Name with ":" required returns Name:.
			if ( requireLastCharacter != string.Empty && !result.EndsWith( requireLastCharacter ) )
			{
				result = result + requireLastCharacter;
			}
			return result;
		}
		
		return string.Empty;
	}
	
	public void ReplaceOnAll(string find, string replace)
	{
		TextCoreItem containerTextItem;
		foreach (KeyValuePair<string, TextCoreItem> entry in textList)
		{
			containerTextItem = entry.Value;
			if ( containerTextItem != null )
			{
				containerTextItem.text = containerTextItem.text.Replace(find, replace);
			}
		}
	}
}
