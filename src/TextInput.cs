/*
 * Wraps one input-field menu behind static members. Init instantiates the TextInputMenu prefab
 * through uGUIObject.Create into m_instance, which every static member dereferences, so Init must
 * come first and Delete leaves them unusable until the next Init. Callers set Mode and
 * DefaultText, read InputText and poll EndFlag, which OnEndEdit raises and Init clears.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using System.Collections.Generic;

public class TextInput : MonoBehaviour {
	
	/// <summary>
	/// Object、InitFlagのプロパティ
	/// </summary>
	static TextInput m_instance;
	public static GameObject Object { get { return m_instance.gameObject; } }
	bool m_InitFlag = false;
	public static bool InitFlag {
		get { return m_instance.m_InitFlag; }
		set { m_instance.m_InitFlag = value; }
	}

	[SerializeField]
	InputField m_field;
	string defaultText;
	bool endFlag;
	int mode;

	#region
	/// <summary>
	/// On resume (pauseStatus false) the field's font is reloaded.
	/// </summary>
	IEnumerator OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false)
		{
			yield return StartCoroutine("LoadTextAsync");
		}
		
		yield return null;
	}
	
	
	IEnumerator LoadTextAsync()
	{		
		ResourceRequest request = Resources.LoadAsync<Font>("font/PixelMplusRegular_0");
	
		m_field.textComponent.font = request.asset as Font;
		yield break;
	}
	
	
	
	IEnumerator OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus == true)
		{
			yield return StartCoroutine("LoadTextAsync");
		}
		
		yield return null;
	}
	#endregion

	
	/// <summary>
	/// Mode、Active、EndFlag、DefaultTest、InputTextのプロパティ
	/// </summary>
	public static int Mode
	{
		get { return m_instance.mode; }
		// Mode 0 hides the field's object, 2 shows it with the InputField disabled, and any other
		// value shows and enables it.
		set {
			m_instance.mode = value;
			Active = value == 0 ? false : true;
			m_instance.m_field.enabled = value == 2 ? false : true;
		}
	}
	
	public static bool Active {
		get { return m_instance.m_field.gameObject.activeSelf; }
		set { m_instance.m_field.gameObject.SetActive(value); }
	}
	public static bool EndFlag { get { return m_instance.endFlag; } }
	public static string DefaultText {
		get { return m_instance.defaultText; }
		// Setting the default also replaces the field's current text.
		set {
			m_instance.defaultText = value;
			m_instance.m_field.text = value;
		}
	}
	public static string InputText { get { return m_instance.m_field.text; } }
	
	
	
	/// <summary>
	/// 文字列が表示するフォントとしてサポートされているかを確認する関数(現在は若干バグがある。応急処置済み)
	/// </summary>
	/// <returns><c>true</c>, if string was checked, <c>false</c> otherwise.</returns>
	/// <param name="str">String.</param>
	public static bool CheckString(string str)
	{
		// Each character the font lacks becomes this dummy and the result is written into the
		// field; b never changes, so every call returns true.
		const string dummy = "？";
		var b = true;
		var sb = new StringBuilder();
		
		// Loads the font synchronously if none is set, so HasCharacter has one to query.
		if (m_instance.m_field.textComponent.font == null)
		{
			m_instance.m_field.textComponent.font = Resources.Load<Font> ("font/PixelMplusRegular_0");
		}

		foreach (var str2 in str)
		{
			if (m_instance.m_field.textComponent.font.HasCharacter(str2) == false)
			{
				sb.Append(dummy);
			}
			else
			{
				sb.Append(str2);
			}
		}
		m_instance.m_field.text = sb.ToString();
		
		return b;
	}
	
	
	/// <summary>
	/// デフォルトの文字列を初期化する関数
	/// </summary>
	/// <param name="defaultText">Default text.</param>
	public static void Init(string defaultText)
	{
		m_instance = uGUIObject.Create<TextInput>("TextInputMenu");
		
		m_instance.defaultText = defaultText;
		m_instance.m_field.text = defaultText;
		// Cleared so EndFlag reports only an edit finished after this Init.
		m_instance.endFlag = false;
	}
	
	public static void Delete()
	{
		Destroy(m_instance.gameObject);
		m_instance = null;
	}
	
	public  static void OnInputField()
	{
		EventSystem.current.SetSelectedGameObject(m_instance.gameObject);
		m_instance.m_field.ActivateInputField();
	}
	
	public static void OffInputField()
	{
		m_instance.m_field.DeactivateInputField();
	}
	
	public void OnValueChanged()
	{
	}
	
	public void OnEndEdit()
	{
		// Empty input falls back to the stored default, so InputText is not left empty after
		// editing.
		if (m_field.text == string.Empty)
		{
			m_field.text = DefaultText;
		}
		m_field.DeactivateInputField();
		endFlag = true;
	}
	
}
