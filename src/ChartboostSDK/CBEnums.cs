namespace ChartboostSDK {

	/// Errors that can occur when an ad is clicked
	public enum CBClickError {
		/// Something was wrong with the URI provided by the SDK
		UriInvalid,
		/// Something was wrong with the URI provided by the SDK
		UriUnrecognized,
		/// The age gate failed to load
		AgeGateFailure,
		/// An unexpected error occurred with the Chartboost SDK
		Internal
	}

	/// Pass a recognized level type in the  method argument to
	/// help optimize ad delivery
	public enum CBLevelType {
		/// <summary>
		/// Numbering starts at 1, not 0, so CURRENT_AREA is 2 and OTHER_NONSEQUENTIAL is 5.
		/// Inserting a member renumbers every member after it.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,

		CURRENT_AREA,

		CHARACTER_LEVEL,

		OTHER_SEQUENTIAL,

		OTHER_NONSEQUENTIAL
	}

	/// (Android only) StatusBarBehavior tell the SDK and plugin how
	/// to handle display ads involving status bars and navigation buttons. By
	/// default it's set to CBStatusBarBehaviorRespectButtons
	///
	public enum CBStatusBarBehavior {
		/// Ignore status bars, buttons, etc.
		Ignore,

		/// Hide the status bar when an ad appears
		RespectButtons,

		/// Hide the status bar and the buttons when an ad appears
		Respect
	}
}
