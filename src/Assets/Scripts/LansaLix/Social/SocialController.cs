/*
 * Singleton component holding two editor-set string fields.
 */
namespace LansaLix.Social
{
	public class SocialController : MonoSingleton<SocialController>
	{
		public string EditorParseUsername;

		public string EditorParsePassword;
	}
}
