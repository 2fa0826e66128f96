/*
 * Holds a flat set of public string constants, each equal to its own identifier, so other code can
 * name a stored value through a checked field instead of repeating the text. The class has no
 * state or methods, and the constants are linked only by their grouping into blank-line-separated
 * blocks. Because they are const, every use site embeds the string itself. Changing a value
 * therefore changes the key that code reads and writes, and anything saved under the old text
 * stays behind.
 */
using LORVINEX;

namespace LORVINEX
{
	/// <summary>
	/// Nothing here needs an instance; members are reached as PrefsTypes.Name.
	/// </summary>
	public class PrefsTypes
	{
        /// <summary>
        /// Each value below is spelled exactly like its field name; keep that pairing when adding a
        /// constant so field and stored text can be matched by eye.
        /// </summary>
        public const string MigratedFromPrefs = "MigratedFromPrefs";
        public const string FirstLaunchDate = "FirstLaunchDate";
        public const string PlaysThisSession= "PlaysThisSession";
		/// <summary>
		/// Counters come as one overall key plus one each for Run and Robot, kept as distinct
		/// strings.
		/// </summary>
		public const string PlayCount = "PlayCount" ;
		public const string PlayCountRun = "PlayCountRun" ;	
		public const string PlayCountRobot = "PlayCountRobot" ;	
		public const string TotalRevives = "TotalRevives" ;
		public const string ReviveCountThisRun = "ReviveCountThisRun" ;
		public const string RunDeathCount = "RunDeathCount";
        public const string TotalRunTime = "TotalRunTime";
        public const string AverageRunTime = "AverageRunTime";
        public const string TotalCoins = "TotalCoins";
        public const string CurrentCoins = "CurrentCoins";
		public const string TotalGems = "TotalGems" ;
        public const string BoughtGems = "BoughtGems";
        public const string EarnedGems = "EarnedGems";
		/// <summary>
		/// Keys prefixed Current and Run sit together here; the prefix alone is what groups them.
		/// </summary>
		public const string CurrentRunnerGround = "CurrentRunnerGround" ;	
		public const string CurrentRunnerSky = "CurrentRunnerSky" ;
		public const string CurrentPerfectGroup = "CurrentPerfectGroup" ;		
		public const string CurrentEnemyKill = "CurrentEnemyKill" ;
		public const string CurrentEpisode = "CurrentEpisode" ;
		public const string RunPlayerDistance = "RunPlayerDistance" ;
        public const string RunFinishedLevel = "RunFinishedLevel";
        public const string RunCurrentLevel = "RunCurrentLevel";

        public const string RunGotMysteryBox = "RunGotMysteryBox";

        /// <summary>
        /// Robot keys are kept apart from the Run ones, so a Run and a Robot value never share a
        /// string.
        /// </summary>
        public const string RobotPlayerWin = "RobotPlayerWin" ;
		public const string RobotPlayerLoss = "RobotPlayerLoss" ;	
		public const string RobotPlayerLosingStreak = "RobotPlayerLosingStreak" ;	
		public const string RobotFinishedLevel = "RobotFinishedLevel" ;
		public const string RobotCurrentLevel = "RobotCurrentLevel" ;	
		public const string RobotPlayerBonusHP = "RobotPlayerBonusHP" ;		
		public const string RobotSwordFail = "RobotSwordFail" ;	
				
		public const string RightTapMode = "RightTapMode" ;
		public const string PlayerLevel = "PlayerLevel" ;	

		public const string TutorialRobotDone = "TutorialRobotDone" ;	
        public const string TutorialRunDone = "TutorialRunDone";	
		public const string TutorialVehDone = "TutorialVehDone";	

		public const string TotalPlayingTime = "TotalPlayingTime" ;	
		public const string TotalDistanceRun = "TotalDistanceRun" ;	

		/// <summary>
		/// Three keys ending in Y, M and D form one group, but nothing in this class ties them
		/// together, so each one is read and written on its own.
		/// </summary>
		public const string DailyRewardStartY = "DailyRewardStartY";
		public const string DailyRewardStartM = "DailyRewardStartM";
		public const string DailyRewardStartD = "DailyRewardStartD";
		public const string DailyRewardCount = "DailyRewardCount" ;	

		public const string HasVisitedStore = "HasVisitedStore" ;	

		public const string HighScoreCoins = "HighScoreCoins" ;	
		public const string HighScoreDistance = "HighScoreDistance" ;			
        
        /// <summary>
        /// This group mixes time, date and run-count names, but the constants carry no type, so the
        /// kind of value stored under each is set only by the code that uses it.
        /// </summary>
        public const string TimeSinceLevelUp = "TimeSinceLevelUp";
        public const string DateSinceLevelUp = "DateSinceLevelUp";
        public const string RunsSinceLevelUp = "RunsSinceLevelUp";

        public const string DateLastPlayed = "DateLastPlayed";

        public const string ActualDaysSinceLevelUp = "ActualDaysSinceLevelUp";

        public const string FirstPurchaseItem = "FirstPurchaseItem";
        public const string FirstPurchaseTime = "FirstPurchaseTime";
        public const string LastCancelledItem = "LastCancelledItem";

        public const string CurrentRatingState = "CurrentRatingState";

        public const string NewKaijuAvailable = "NewKaijuAvailable";
        public const string NewLockedKaijuAvailable = "NewLockedKaijuAvailable";

        public const string BGMusicMute = "BGMusicMute";
        public const string SFXMute = "SFXMute";
        public const string FacebookLoginState = "FacebookLoginState";
        public const string ShouldAutoFBLogin = "ShouldAutoFBLogin";
        public const string AccessTokenState = "AccessTokenState";
        public const string AccessToken = "AccessToken";
        public const string LanteviaRegGateHit = "LanteviaRegGateHit";
        public const string LanteviaSubscribedState = "LanteviaSubscribedState";
        public const string UserMIN = "UserMIN";

        public const string FreeLoadClaimed = "FreeLoadClaimed";
        public const string FreeLoadCode = "FreeLoadCode";
        public const string PrizeTableVersion = "PrizeTableVersion";
        public const string FacebookLikeState = "FacebookLikeState";
        public const string HasLoggedIntoFacebook = "HasLoggedIntoFacebook";
        public const string FBid = "FBid";
        public const string EnableDebugDisplay = "EnableDebugDisplay";
        public const string CountryCode = "CountryCode";
		public const string LanteviaCallsEnabled = "LanteviaCallsEnabled";
        /// <summary>
        /// A new constant must not reuse any string above, since two fields with the same text
        /// would name the same stored value.
        /// </summary>
        public const string PromoCodeStartDateTime = "PromoCodeStartDateTime";
    }
}
