/*
 * Friend record whose name getters fall back to a localized default name when no first name was
 * given.
 */
namespace LansaLix.Social
{
	public class SocialFriendGeneric
	{
		private readonly string _firstNameField;

		public SocialFriendGeneric(string userId, string firstName, string lastName, bool hasApp = false)
		{
			UserId = userId;
			_firstNameField = firstName;
			LastName = lastName;
			HasAppInstalled = hasApp;
		}

		public string UserId
		{
			get;
			private set;
		}

		public string FirstName
		{
			get
			{
				if (string.IsNullOrEmpty(_firstNameField))
				{
					return Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_OTHER");
				}
				return _firstNameField;
			}
		}

		public string LastName
		{
			get;
			private set;
		}

		/// <summary>
		/// With an empty first name, the default name is returned alone without the last name.
		/// Otherwise a localized format string places the first name, then the last name.
		/// </summary>
		public string FullName
		{
			get
			{
				if (string.IsNullOrEmpty(_firstNameField))
				{
					return Localization.Get("TXTID_SOCIAL_DEFAULT_NAME_OTHER");
				}
				return string.Format(Localization.Get("TXTID_SOCIAL_FIRST_LAST_NAME_FORMAT"), FirstName, LastName);
			}
		}

		public bool HasAppInstalled
		{
			get;
			private set;
		}
	}
}
