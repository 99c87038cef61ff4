// Stand-in for Unity's engine (uGUI, the parts TextInput uses): Canvas, UI.Text, UI.InputField,
// EventSystems.EventSystem; plus the namespaces the game names only in `using` lines.
// No layout or drawing: an InputField holds its text, its Text component and whether it is focused, and takes
// typed text while focused.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current;
		/// <summary>Unity's scene has one; here it is made on first use.</summary>
		public static EventSystem current
		{
			get
			{
				if (s_current == null) s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
				return s_current;
			}
			set { s_current = value; }
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : UnityEngine.EventSystems.UIBehaviour { }
	public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour { }
	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public Font font { get; set; }
		public string text { get; set; } = "";
	}

	/// <summary>
	/// As Unity's on a keyboard: ActivateInputField selects the field and focuses it at the end of the frame with its
	/// text selected; typed text (Type, fed by the host) replaces the selection, then adds on, '\b' deleting; Return
	/// ends the edit, as does DeactivateInputField. Ending the edit raises onEndEdit, whose listener a view wires in
	/// the inspector, which the text placeholder cannot hold: here it is the method OnEndEdit of the components on
	/// the field's object and those above it (TextInputMenu's TextInput.OnEndEdit).
	/// </summary>
	public class InputField : Selectable
	{
		[SerializeField] Text m_TextComponent;
		[SerializeField] int m_CharacterLimit;
		string m_text = "";
		bool m_activateNextUpdate, m_allSelected;
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? "";
				if (m_CharacterLimit > 0 && m_text.Length > m_CharacterLimit) m_text = m_text.Substring(0, m_CharacterLimit);
				if (m_TextComponent != null) m_TextComponent.text = m_text;
			}
		}
		/// <summary>As Unity's: 0 is none; text set or typed past it is cut. A view sets it in its inspector.</summary>
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = System.Math.Max(0, value); } }
		public bool isFocused { get; private set; }
		/// <summary>Disabling the field ends the edit, as Unity's OnDisable does (this stand-in sends no OnDisable).</summary>
		public new bool enabled { get { return base.enabled; } set { base.enabled = value; if (!value) DeactivateInputField(); } }
		public void ActivateInputField()
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
			m_activateNextUpdate = true;
		}
		public void DeactivateInputField()
		{
			m_activateNextUpdate = false;
			if (!isFocused) return;
			isFocused = false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.m_components.ToArray())
					c.GetType().GetMethod("OnEndEdit", System.Type.EmptyTypes)?.Invoke(c, null);
		}
		public void Type(string typed)
		{
			if (!isFocused || !isActiveAndEnabled) return;
			foreach (char c in typed)
			{
				string s = m_allSelected ? "" : m_text;
				m_allSelected = false;
				text = c != '\b' ? s + c : s.Substring(0, System.Math.Max(0, s.Length - 1));
			}
		}
		void Update() { if (isFocused && Input.GetKeyDown(KeyCode.Return)) DeactivateInputField(); }
		void LateUpdate()
		{
			if (!m_activateNextUpdate) return;
			m_activateNextUpdate = false;
			isFocused = m_allSelected = true;
		}
	}
}

// Namespaces named only by `using` lines; each holds one Unity type (unused) so that the namespace exists.
namespace UnityEngine.SceneManagement { public struct Scene { public string name { get { return ""; } } } }
namespace UnityEngine.Video { public sealed class VideoPlayer : Behaviour { } }
namespace UnityEngine.Events { public class UnityEvent { } }
namespace UnityEngine.Sprites { public static class DataUtility { } }
namespace UnityEngine.SocialPlatforms { public class Local { } }
namespace UnityEngine.Scripting { public sealed class PreserveAttribute : System.Attribute { } }
namespace UnityEngine.Analytics { public static class Analytics { } }
