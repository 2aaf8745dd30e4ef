// Stand-in for the one helper of Boo's runtime that the converted scripts call: joining two strings.
namespace Boo.Lang.Runtime {
	public static class RuntimeServices {
		public static string op_Addition(string a, string b) {
			return a + b;
		}
	}
}
