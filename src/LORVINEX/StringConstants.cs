/*
 * Static class of compile-time string constants: object and UI screen names, fixed English
 * messages, web page addresses, format placeholders and localization term keys. Being const, each
 * value is copied into calling code at compile time, so changing one means rebuilding every
 * assembly that uses it.
 */
namespace LORVINEX
{
    public static class StringConstants
    {
        public const string ItemVehicle = "ItemVehicle";
        public const string ItemMysteryBox = "ItemMysteryBox";
        public const string ItemVMMysteryBox = "ItemVMMysteryBox";
        /// <summary>
        /// These constants carry a String prefix that their values drop; for example,
        /// StringUIMainMenu holds just UIMainMenu.
        /// </summary>
        public const string StringUIMainMenu = "UIMainMenu";
        public const string StringUIWorldMap = "UIWorldMap";
        public const string StringUISettings = "UISettings";
        public const string StringUIStoreCoins = "UIStoreCoins";
        /// <summary>
        /// These are literal English sentences rather than slash-separated term keys like the Loc
        /// constants further down.
        /// </summary>
        public const string StringLanteviaUIMysteryBoxHeading = "Congratulations! You just won something special!";
        public const string StringLanteviaUIMysteryBoxDescription1 = "You'll receive a text from 2600.\nEnjoy!";
        /// <summary>
        /// Unlike its neighbors, this text embeds bracketed tags between its words, and they are
        /// part of the string value.
        /// </summary>
        public const string StringLanteviaUIMysteryBoxDescription2 = "[000000]Claiming of your prize is still subject for verification per the[-] [000099]Terms and conditions[-][000000]. Screenshots are not considered as proof of winning.[-]";
        public const string StringUIMysteryBoxDescription2 = "[000000]Keep running to earn more rewards![-]";
        /// <summary>
        /// The two terms-and-conditions constants hold identical values.
        /// </summary>
        public const string URLTCMysteryBox = "http://promo.example/LORVINEX/termsandconditions.html";
        public const string URLTCRegistration = "http://promo.example/LORVINEX/termsandconditions.html";
        public const string URLPrizesList = "http://promo.example/LORVINEX/prize.html";
        public const string URLWinnersList = "http://promo.example/LORVINEX/winners.html";
        public const string StringUIFreeLoadThankYou = "Thank you for downloading Run Run Super V!";
        public const string StringUIFreeLoadNoText = "Seems we haven't received your text yet.";
        public const string StringUIFreeLoadCodeIncorrect = "Code incorrect. Please check and try again.";
        public const string StringUIFreeLoadGiftDelivered1 = "Reward Claimed!";
        public const string StringUIFreeLoadGiftDelivered2 = "You'll receive a text from 2600. Enjoy!";
        public const string StringUIFreeLoadGemsReceived1 = "You've received 7 gems.";
        public const string StringUIFreeLoadGemsReceived2 = "Use gems to buy revives and other cool stuff!";
        public const string StringUIFreeLoadGiftClaimed1 = "Seems you've already claimed your free reward.";
        public const string StringUIFreeLoadGiftClaimed2 = "You can only claim once per mobile number.";
        /// <summary>
        /// Composite-format placeholders {0} to {5}; for example, putting 25 in place of LocParam0
        /// in "Damage {0}" gives "Damage 25".
        /// </summary>
        public const string LocParam0 = "{0}";
        public const string LocParam1 = "{1}";
        public const string LocParam2 = "{2}";
        public const string LocParam3 = "{3}";
        public const string LocParam4 = "{4}";
        public const string LocParam5 = "{5}";
        /// <summary>
        /// Slash-separated localization keys; LocRobotInterrupt uses the UIStoreRobot category,
        /// unlike its UIRobot neighbors.
        /// </summary>
        public const string LocRobotCooldown = "UIRobot/Attack_Cooldown";
        public const string LocRobotDamage = "UIRobot/Attack_Damage";
        public const string LocRobotHeal = "UIRobot/Attack_Heal";
        public const string LocRobotInterrupt = "UIStoreRobot/Skill_Counter_Desc";
        public const string LocRobotReducedDmg = "UIRobot/Reduced_Damage";
        public const string LocRunPerfect = "UIRun/Perfect";
    }
}
