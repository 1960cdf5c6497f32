/*
 * Sets a sibling TMP_Text to a random entry from Text each time the object is enabled.
 */
using TMPro;
using UnityEngine;

public class RandomText : MonoBehaviour
{
    [SerializeField] public string[] Text;
    private TMP_Text m_text;

    private void Awake()
    {
        m_text = GetComponent<TMP_Text>();
    }

    private void OnEnable()
    {
        if (m_text != null)
        {
            // The integer Random.Range excludes its upper bound, so the index stays in range. An
            // empty array gives index 0 and throws.
            m_text.text = Text[UnityEngine.Random.Range(0, Text.Length)];
        }
    }
}
