// Stand-in for Unity's UI text (UnityEngine.UI.Text) and TextMeshPro's texts (TMPro): components that hold a text.
namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}
}

namespace TMPro {
	public class TextMeshPro : UnityEngine.Component {
		public string text;
	}

	public class TextMeshProUGUI : UnityEngine.Component {
		public string text;
	}
}
