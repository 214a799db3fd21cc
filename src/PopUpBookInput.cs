/*
 * Serializable data that pairs lists of pop-up book types with prompt data, kept together with a
 * tape event field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PopUpBookCombination
{
	public GetUpPromptData promptData;

	public List<PopUpBookType> types = new List<PopUpBookType>();
}
[Serializable]
public class PopUpBookInput
{
	public TapeEvent activateOnTapeEvent;

	public List<PopUpBookCombination> combinations = new List<PopUpBookCombination>();
}
