/*
 * Checks font coverage. For each enabled language it loads that language, collects its unique
 * characters, sorts them and writes them into every text, one text at a time. Start runs this
 * automatically after one second. It then shows a button that steps through the same check, one
 * text per press.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TestUniqueCharacters : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI[] texts = null;
    [SerializeField]
    private Button manualTestButton = null;

    /// <summary>
    /// Created on the first press and never reset. Once the check is finished, each further press
    /// only logs the finish message again.
    /// </summary>
    private IEnumerator manualTest;

    public void ManualTestButton()
    {
        if (manualTest == null)
        {
            Debug.Log("Starting Manual Test");
            manualTest = Test();
        }

        var hasNext = manualTest.MoveNext();
        
        if (!hasNext)
        {
            Debug.Log("Manual Test Finished");
        }
    }

    private IEnumerator Start()
    {
        manualTestButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(1);
        // Yielding the enumerator runs it as a nested coroutine, so the messages below appear only
        // after every language has been shown.
        yield return Test();

        // Only the first three texts get a message. Any further texts keep the last language's
        // characters.
        for (int i = 0; i < texts.Length; i++)
        {
            if (i == 0)
            {
                texts[i].text = "\nAutomatic Test Finished";
            }
            else if (i == 1)
            {
                texts[i].text = "\nIf something went wrong use the Manual Test Button";
            }
            else if (i == 2)
            {
                texts[i].text = "\nto check for missing chars one language at a time";
            }
        }

        manualTestButton.gameObject.SetActive(true);
    }

    private IEnumerator Test()
    {
        var enabledLanguages = LanguageConfiguration.GetEnabledLanguages();
        var sortedUniqueChars = new List<char>();
        foreach (var language in enabledLanguages)
        {
            Debug.Log("Testing " + language);

            Language.Load(language, setAsPreferred: false);
            var uniqueChars = Language.CalculateUniqueCharacters();

            // The list is reused for every language, and Clear keeps the previous language's
            // characters out.
            sortedUniqueChars.Clear();
            sortedUniqueChars.AddRange(uniqueChars);
            sortedUniqueChars.Sort();

            var chars = string.Join("", sortedUniqueChars);
            foreach (var text in texts)
            {
                Debug.Log("Testing on " + text.font.name + " font");
                text.text = chars;
                // Waits a frame, or one manual press, on each font before moving to the next.
                yield return null;
            }
        }
    }
}
