// Stand-in for Unity's engine (uGUI, the parts TextInput uses): Canvas, UI.Text, UI.InputField,
// EventSystems.EventSystem; plus the namespaces the game names only in `using` lines.
// No layout or drawing: an InputField holds its text, its Text component and whether it is focused.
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

	public class InputField : Selectable
	{
		[SerializeField] Text m_TextComponent;
		string m_text = "";
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; if (m_TextComponent != null) m_TextComponent.text = m_text; }
		}
		public bool isFocused { get; private set; }
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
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
