/*
 * Expands a start string by recursive character-rewriting rules and hands the result to a drawer.
 * Generate first clamps IterationsClamp into the minimum–maximum range, then calls Iterate on the
 * axiom at depth 0. Iterate copies each character, and ApplyRules swaps in a rule's result
 * expanded one level deeper, so the clamp limits how deep the expansion goes. Any exception during
 * generation is logged and turns into an empty string, and Draw treats that as failure.
 */
using System;
using System.Text;
using UnityEngine;

public class LSystem : MonoBehaviour
{
    public string FriendlyName = "City";

    public string Axiom;

    public string GeneratedSentence { get; private set; } = string.Empty;

    public LSystemRule[] Rules;

    public LSystemDrawer Drawer;

    public int IterationsClamp;
    public int MinimumIterations = 1;
    public int MaximumIterations = 100;
    
    public string Generate()
    {
        try
        {
            // The clamp writes back into the field. For example, 0 with a minimum of 1 becomes 1,
            // and 150 with a maximum of 100 becomes 100.
            if (IterationsClamp < MinimumIterations)
            {
                IterationsClamp = MinimumIterations;
            }
            else if (IterationsClamp > MaximumIterations)
            {
                IterationsClamp = MaximumIterations;
            }

            GeneratedSentence = Iterate(Axiom, 0);
            return GeneratedSentence;
        }
        catch (Exception e)
        {
            Debug.LogError("ERROR: Caught an exception during L-System generation. The exception is: " + e);
            return string.Empty;
        }
    }

    public bool Draw()
    {
        string sentenceToDraw = Generate();

        // An empty sentence, from an exception or an empty axiom, returns false without calling
        // the drawer.
        if (string.IsNullOrEmpty(sentenceToDraw) == true)
        {
            return false;
        }

        GeneratedSentence = sentenceToDraw;
        return Drawer.Draw(GeneratedSentence);
    }

    private string Iterate(string sentence, int iterationsCount)
    {
        // Example: axiom "A", rule A→"AB", clamp 2. Depth 0 expands A to Iterate("AB",1), where A
        // becomes Iterate("AB",2)="AB" and B is copied, giving "ABB".
        if (iterationsCount >= IterationsClamp)
        {
            return sentence;
        }

        StringBuilder sentenceBuilder = new StringBuilder();

        foreach (char character in sentence)
        {
            if (ApplyRules(character, sentenceBuilder, iterationsCount))
            {
                continue;
            }

            sentenceBuilder.Append(character);
        }

        return sentenceBuilder.ToString();
    }

    private bool ApplyRules(char character, StringBuilder sentenceBuilder, int iterationsCount)
    {
        bool rulesApplied = false;

        // Every matching rule appends its expansion, so rules sharing a character all contribute,
        // in array order.
        foreach (LSystemRule rule in Rules)
        {
            if (rule.Character == character)
            {
                // An empty ResultSentences list throws here, and Generate catches it.
                string resultSentence = rule.ResultSentences[0];

                if (rule.SelectRandomResult == true)
                {
                    Randomizer.Regenerate();

                    // The upper bound is exclusive, so the index runs from 0 to Count-1.
                    int resultIndex = Randomizer.RNG.Next(0, rule.ResultSentences.Count);
                    resultSentence = rule.ResultSentences[resultIndex];
                }

                string resultOutput = Iterate(resultSentence, iterationsCount + 1);
                sentenceBuilder.Append(resultOutput);
                rulesApplied = true;
            }
        }

        return rulesApplied;
    }
}
