/*
 * Exposes Strikethrough, Bold, Underline and Highlight as bool properties over this GameObject's
 * TMP_Text, each reading and toggling a single FontStyles flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class TestMeshProControls : MonoBehaviour
{
	private TMP_Text m_text;

	public bool Strikethrough
	{
		get
		{
			return Text.fontStyle.HasFlag(FontStyles.Strikethrough);
		}
		set
		{
			this.SetStyle(FontStyles.Strikethrough, value);
		}
	}

	public bool Bold
	{
		get
		{
			return Text.fontStyle.HasFlag(FontStyles.Bold);
		}
		set
		{
			this.SetStyle(FontStyles.Bold, value);
		}
	}

	public bool Underline
	{
		get
		{
			return Text.fontStyle.HasFlag(FontStyles.Underline);
		}
		set
		{
			this.SetStyle(FontStyles.Underline, value);
		}
	}

	public bool Highlight
	{
		get
		{
			return Text.fontStyle.HasFlag(FontStyles.Highlight);
		}
		set
		{
			this.SetStyle(FontStyles.Highlight, value);
		}
	}

	/// <summary>
	/// Setting ORs the flag in and clearing masks it out, so other flags survive; clearing Bold
	/// from Bold|Italic leaves Italic.
	/// </summary>
	private void SetStyle(FontStyles style, bool set)
	{
		if (set)
		{
			Text.fontStyle |= style;
		}
		else
		{
			Text.fontStyle &= ~style;
		}
	}

	/// <summary>
	/// Fetched lazily and cached; Unity's null check makes a destroyed component be fetched again.
	/// </summary>
	private TMP_Text Text
	{
		get
		{
			if (m_text == null)
			{
				m_text = GetComponent<TMP_Text>();
			}

			return m_text;
		}
	}
}
