/*
 * Serializable struct holding one achievement condition: notify type, kind, two strings and a
 * count.
 */
using System;

namespace LORVINEX
{
    [Serializable]
    public struct AchievementCondition
    {
        public NotifyType notify;
        public AchievementCondType type;
        public string param;
        public string valString;
        public int count;
    }
    
}
