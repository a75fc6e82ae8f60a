namespace LansaLix.Social {

	// Why a social network login failed (the error of a failed login token)
	public enum SocialNetError {
		ServiceFailure,
		InitFailure,
		LoginFailure,
		LoginCancelled,
		DataManagerLoginFailure,
		SDKInstallRequired,
		SDKUpgradeRequired,
		UnableToConnect,
		AccountValidationRequired
	}
}
