/*
 * Asset mapping one character to its replacement strings, optionally picked at random.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "L-System Rule")]
public class LSystemRule : ScriptableObject
{
    public char Character;

    public List<string> ResultSentences;

    public bool SelectRandomResult;
}
