// SKELETON (to be replaced by the UNO page work): exists so that App compiles.
namespace UNO.UI
{
	public static class Images
	{
		public static void Start()
		{
		}
	}
}
