/*
 * Checks text against an inspector-set regular expression and fires one of two events. Text counts
 * as valid only when the first match spans its full length.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

public class InputTextValidator : MonoBehaviour
{
    [SerializeField] string ValidRegex;

    [SerializeField] UnityEvent OnTextValid;
    [SerializeField] UnityEvent OnTextNotValid;

    Regex m_validationRegex;
    
    public void OnTextUpdated(string newText)
    {
        if (m_validationRegex == null)
        {
            // The Regex is built lazily on the first call, so later changes to ValidRegex are not
            // picked up.
            m_validationRegex = new Regex(ValidRegex);
        }
        
        var match = m_validationRegex.Match(newText);
        
        // A match as long as the text must start at 0 and cover it all. For example, under [a-z]+,
        // "abc" passes, but "ab1" gives the match "ab" and fails.
        if (match.Success && match.Length == newText.Length)
        {
            OnTextValid?.Invoke();
        }
        else
        {
            OnTextNotValid?.Invoke();
        }
    }
}
