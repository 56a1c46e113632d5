/*
 * Declares a DialogueView subtype that adds no members of its own.
 */
using UnityEngine;
using TMPro;

namespace LorroRa
{
	public class CharacterView : DialogueView
	{
	}
}
