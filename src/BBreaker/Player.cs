/*
 * Keeps one Player record in a static field and persists it as a Base64 string of its
 * BinaryFormatter bytes under a single PlayerPrefs key. Load must run first: it restores the
 * record, or creates one with the configured starting supplies when nothing is stored or the data
 * cannot be read, and saves that new one. The other static members read or change the record in
 * memory, and apart from the IsNoAds setter none of them writes it back, so callers call Save to
 * keep changes. Stage grades, item inventory, per-type score records, star points with their
 * before-value, and daily check, ad and spin days all live on that record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using DORRATO;
using DORRATO.Generic;
using DORRATO.Table;

namespace BBreaker
{
    /// <summary>
    /// Save record written by BinaryFormatter; the lists start empty, so a new player has no
    /// stages, items or scores until rewards or play add them.
    /// </summary>
    [System.Serializable]
    public class Player
    {
        [System.Serializable]
        public class Stage
        {
            /// <summary>
            /// One-based level number; ClearLevel creates records so that the record at index i has
            /// level i + 1.
            /// </summary>
            public int m_level;
            /// <summary>
            /// Best grade reached on the level, which is also the number of star points the level
            /// has granted so far.
            /// </summary>
            public int m_result;

            public Stage(int level)
            {
                m_level = level;
                m_result = 0;
            }

            public enum State
            {
                NoPlay = 0,
                Play = 1,
                Clear = 2,
            }
        }

        [System.Serializable]
        public class Item
        {
            public string m_refId = null;
            public int m_count = 0;

            /// <summary>
            /// Table entry set by AddItem when the inventory entry is created; FindItem reads its
            /// Type.
            /// </summary>
            public BBreaker.Data.Item Reference { get; set; }
        }

        [System.Serializable]
        public class Score
        {
            /// <summary>
            /// Lowercased key; PlayerManager lowercases every type before lookup, so "Classic" and
            /// "classic" share one record.
            /// </summary>
            public string m_type;
            public uint m_score = 0;
            public uint m_cumulativeScore = 0;
            public int m_level = 0;
        }

        /// <summary>
        /// Incremented once per new day by DailyCheck; CheckedDay and NextDay wrap it by the daily
        /// reward table size.
        /// </summary>
        public int m_checkedDays;
        /// <summary>
        /// This and the two fields below hold day numbers as produced by PlayerManager.Today, not
        /// counts.
        /// </summary>
        public int m_adRewardedDay;
        public int m_latestDailySpin;
        public int m_latestCheckDay;

        public int m_gamePoints;
        public int m_starPoints;
        public bool m_isAssessment;
        /// <summary>
        /// Advances each time a star reward is reset or star points are spent, and selects
        /// StarFinalReward by wrapping around the configured list.
        /// </summary>
        public int m_starRewardCount;
        public bool m_isClaimedIntermediate;

        public List<Player.Item> m_itemInventory = new List<Player.Item>();
        public List<Player.Stage> m_stageRecords = new List<Player.Stage>();
        public List<Player.Score> m_scoreRecords = new List<Player.Score>();

        public bool m_isNoAds;

        public Player()
        {
        }

        public void Initialize()
        {

        }
    }

    public static class PlayerManager
    {
        /// <summary>
        /// PlayerPrefs key under which the Base64 player data is stored.
        /// </summary>
        public const string FILE_NAME = "bbreaker.player";

        /// <summary>
        /// Null until Load or CreateNewPlayer runs; the point, item, stage and score members
        /// dereference it directly, so they need a loaded player.
        /// </summary>
        private static Player s_instance = null;

        /// <summary>
        /// Limits which types the BinaryFormatter may create while reading stored data; an unknown
        /// or refused type throws SerializationException, which Load catches and answers by
        /// creating a new player.
        /// </summary>
        private sealed class PlayerDataBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (null == type || false == IsAllowed(type)) {
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in player data: " + typeName);
                }

                return type;
            }

            /// <summary>
            /// Allowed are primitives, enums, string, any type in Player's assembly, arrays of
            /// allowed elements and List&lt;T&gt; of allowed elements; every other generic type is
            /// refused, so List&lt;Player.Item&gt; passes and Dictionary&lt;string,int&gt; does
            /// not.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray) {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType) {
                    if (type.GetGenericTypeDefinition() != typeof(List<>)) {
                        return false;
                    }

                    foreach (Type argument in type.GetGenericArguments()) {
                        if (false == IsAllowed(argument)) {
                            return false;
                        }
                    }

                    return true;
                }

                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == typeof(Player).Assembly;
            }
        }

        /// <summary>
        /// Drops the in-memory player without touching PlayerPrefs; IsValid stays false until Load
        /// runs again.
        /// </summary>
        public static void Initialize()
        {
            s_instance = null;
        }

        static public bool IsValid {
            get { return false == (null == s_instance); }
        }

        /// <summary>
        /// Each configured supply goes through AddReward, so game points and items are granted the
        /// same way as later rewards and UpdateAssets is broadcast once per supply. Nothing is
        /// saved here; Load saves right after calling it.
        /// </summary>
        private static void CreateNewPlayer()
        {
            s_instance = new Player();
            s_instance.Initialize();

            // 초기 지급품.
            for (int i = 0; i < Configure.Instance.m_supplies.Length; ++i) {
                BBreaker.Data.Reward reward = Configure.Instance.m_supplies[i];
                PlayerManager.AddReward(reward);
            }
        }

        private static int GetWeekOfYear()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // CalendarWeekRule.FirstDay with Monday puts 1 January in week 1 and starts each later
            // week on a Monday.
            return culture.Calendar.GetWeekOfYear(System.DateTime.Now, System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Monday);
        }

        public static void Prepare()
        {
            // Sets the baseline from which later star point gains are measured, so right after
            // Load the before and current values match.
            BeforeStarPoints = StarPoints;
        }

        public static bool Load()
        {
            Log.Info("LOAD PLAYER");

            string playerData = UnityEngine.PlayerPrefs.GetString(PlayerManager.FILE_NAME);
            // A missing key reads as an empty string, so a first run creates, supplies and saves a
            // new player.
            if (string.IsNullOrEmpty(playerData)) {
                PlayerManager.CreateNewPlayer();
                PlayerManager.Save();
            }
            else {
                try {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is set before Deserialize so every type named in the stored data
                    // passes through its check.
                    formatter.Binder = new PlayerDataBinder();
                    // Malformed Base64 or a stored object of another type recreates the player too.
                    byte[] src = System.Convert.FromBase64String(playerData);
                    using (var stream = new System.IO.MemoryStream(src)) {
                        s_instance = (Player)formatter.Deserialize(stream);
                        s_instance.Initialize();
                    }
                }
                catch (System.Exception e) when (e is System.Runtime.Serialization.SerializationException || e is System.FormatException || e is System.InvalidCastException) {
                    // On a refused type, bad Base64 or an object that is not a Player, the stored
                    // data is replaced by a freshly supplied player; exceptions of other types are
                    // not caught and leave Load.
                    Log.Error(e.Message);
                    CreateNewPlayer();
                    Save();
                }
            }

            Prepare();

            // Every path that completes returns true.
            return true;
        }

        public static void Save()
        {
            Log.Info("SAVE PLAYER");

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            using (var stream = new System.IO.MemoryStream()) {
                // The bytes are Base64-encoded because PlayerPrefs stores them as a string.
                formatter.Serialize(stream, s_instance);
                string mydata = System.Convert.ToBase64String(stream.GetBuffer());
                UnityEngine.PlayerPrefs.SetString(PlayerManager.FILE_NAME, mydata);
                stream.Dispose();
            }
        }

        public static void Clear()
        {
            // Removes the stored key and the in-memory player, so the next Load starts a new
            // player with fresh supplies.
            UnityEngine.PlayerPrefs.DeleteKey(PlayerManager.FILE_NAME);
            s_instance = null;
        }

        public static int GamePoints {
            get {
                return s_instance.m_gamePoints;
            }
        }

        /// <summary>
        /// Star total before the latest change, set by Prepare, AddStarPoints and ConsumeStarPoint;
        /// comparing it with StarPoints gives the last increase.
        /// </summary>
        public static int BeforeStarPoints {
            get;
            set;
        }

        public static int StarPoints {
            get {
                return s_instance.m_starPoints;
            }
        }

        public static bool IsClaimedIntermediate {
            get {
                return s_instance.m_isClaimedIntermediate;
            }

            set {
                s_instance.m_isClaimedIntermediate = value;
            }
        }

        public static void ResetStarReward()
        {
            // Reopens the intermediate claim and advances StarFinalReward to the next configured
            // reward.
            s_instance.m_isClaimedIntermediate = false;
            s_instance.m_starRewardCount++;
        }

        public static void AddGamePoint(int amount)
        {
            // No bound and no notification here; AddReward, which calls this, broadcasts
            // UpdateAssets afterwards.
            s_instance.m_gamePoints += amount;
        }

        public static void AddStarPoints(int amount)
        {
            // The previous total is kept first, so with 10 points and amount 3 BeforeStarPoints
            // becomes 10 and StarPoints 13.
            BeforeStarPoints = s_instance.m_starPoints;
            s_instance.m_starPoints += amount;
        }

        public static bool ConsumeGamePoint(int amount, BBreaker.Data.Item refItem = null)
        {
            // Spends only when the full amount is held; on failure nothing changes and no message
            // is sent.
            if (amount <= s_instance.m_gamePoints) {
                s_instance.m_gamePoints -= amount;

                EventMessenger.Broadcast(Message.UpdateAssets, MessengerMode.DONT_REQUIRE_LISTENER);
                return true;
            }

            return false;
        }

        public static bool ConsumeStarPoint(int amount)
        {
            if (amount <= s_instance.m_starPoints) {
                // Spending stars also advances the final reward index, and the baseline moves to
                // the new total so no gain shows afterwards.
                s_instance.m_starRewardCount++;
                s_instance.m_starPoints -= amount;
                BeforeStarPoints = s_instance.m_starPoints;
                return true;
            }

            return false;
        }

        public static void AddReward(BBreaker.Data.Reward reward)
        {
            // Reward types other than GamePoint and Item change nothing, but UpdateAssets is still
            // broadcast.
            switch (reward.m_type) {
                case BBreaker.Data.RewardType.GamePoint: {
                    PlayerManager.AddGamePoint(reward.m_count);
                }
                break;

                case BBreaker.Data.RewardType.Item: {
                    PlayerManager.AddItem(reward.m_value, reward.m_count);
                }
                break;
            }

            EventMessenger.Broadcast(Message.UpdateAssets, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        public static bool IsAssessmentComplete {
            get {
                return s_instance.m_isAssessment;
            }

            set {
                s_instance.m_isAssessment = value;
            }
        }

        public static int CheckedDay {
            // Wraps the check count over the daily reward table: with 9 checks and 7 entries this
            // is 2.
            get { return s_instance.m_checkedDays % TableManager.Instance.GetInstance<BBreaker.Data.DailyRewardTable>().Count; }
        }

        public static int NextDay {
            // Same wrap one step ahead: with 9 checks and 7 entries this is 3, and after 6 checks
            // it is 0.
            get { return (s_instance.m_checkedDays + 1) % TableManager.Instance.GetInstance<BBreaker.Data.DailyRewardTable>().Count; }
        }

        public static int LastCheckedDay {
            get {
                return s_instance.m_latestCheckDay;
            }
            set {
                s_instance.m_latestCheckDay = value;
            }
        }

        // Days are counted from the calendar's start, so the same day of another month is a new day.
        public static int Today {
            get { return (System.DateTime.Today - System.DateTime.MinValue).Days; }
        }

        public static bool IsNewDailyCheck {
            get {
                return false == (s_instance.m_latestCheckDay == Today);
            }
        }

        public static bool DailyCheck()
        {
            // Works once per day number: a second call on the same day returns false and changes
            // nothing, and the change stays in memory until Save.
            if (s_instance.m_latestCheckDay == Today) {
                return false;
            }
            else {
                s_instance.m_latestCheckDay = Today;
                s_instance.m_checkedDays++;
                return true;
            }
        }

        public static int AdRewardDays {
            get { return s_instance.m_adRewardedDay; }
        }

        public static void SetAdRewarded()
        {
            // Stores today's day number; comparing AdRewardDays with Today tells whether the
            // reward was already given today.
            s_instance.m_adRewardedDay = Today;
        }

        public static int DailySpinDay {
            get { return s_instance.m_latestDailySpin; }
        }

        public static void UpdateDailySpin()
        {
            s_instance.m_latestDailySpin = Today;
        }

        public static Player.Item FindItem(BBreaker.Data.ItemType itemType)
        {
            // Returns the first entry of the given type with a positive count, so entries emptied
            // by consumption are skipped.
            foreach (var itemInstance in s_instance.m_itemInventory) {
                if (itemType == itemInstance.Reference.Type && 0 < itemInstance.m_count) {
                    return itemInstance;
                }
            }

            return null;
        }

        public static Player.Item FindItemWithReference(string itemRefId)
        {
            // Matches by id regardless of count, so an entry at zero is still found.
            return s_instance.m_itemInventory.Find(a => { return a.m_refId == itemRefId; });
        }

        public static Player.Item FindItemWithReference(BBreaker.Data.Item itemRef)
        {
            return FindItemWithReference(itemRef.m_id);
        }

        public static int GetItemCount(string itemId)
        {
            Player.Item instance = FindItemWithReference(itemId);
            return (null != instance) ? instance.m_count : 0;
        }


        public static bool HasItem(BBreaker.Data.ItemType itemType)
        {
            return !(null == FindItem(itemType));
        }

        public static bool HasItem(string itemId, int quantity)
        {
            var instance = FindItemWithReference(itemId);
            // True when an entry exists and holds at least quantity; quantity 0 is true for any
            // existing entry, even one at zero.
            return null != instance && false == (instance.m_count < quantity);
        }

        public static bool IsConsumable(BBreaker.Data.Item item)
        {
            var inventoryItem = FindItemWithReference(item.m_id);
            if (null != inventoryItem && 0 < inventoryItem.m_count) {
                return true;
            }

            // Without owned stock, the answer falls back to whether game points cover the item's
            // price; nothing is spent.
            return item.m_price <= GamePoints;
        }

        public static bool IsConsumableItem(string itemId, int requiredCount)
        {
            var itemInstance = FindItemWithReference(itemId);
            return null != itemInstance && false == (itemInstance.m_count < requiredCount);
        }

        public static bool ConsumeItem(string itemId, int requiredCount)
        {
            var itemInstance = FindItemWithReference(itemId);
            // A missing entry or too few units leaves the count untouched and returns false.
            if (null == itemInstance || itemInstance.m_count < requiredCount) {
                return false;
            }

            itemInstance.m_count -= requiredCount;
            return true;
        }

        public static bool ConsumeItem(BBreaker.Data.Item item, Player.Item itemInstance, int price = 0)
        {
            bool bConsumed = false;
            // An owned unit is used first; only with none left is the item paid in game points,
            // using price when positive and the item's own price otherwise, so with 0 units, price
            // 0 and item price 50 it takes 50 points.
            if (null != itemInstance && 0 < itemInstance.m_count) {
                bConsumed = ConsumeItem(item.m_id, 1);
            }
            else {
                if (0 < price) {
                    bConsumed = ConsumeGamePoint(price, item);
                }
                else {
                    bConsumed = ConsumeGamePoint(item.m_price, item);
                }
            }

            return bConsumed;
        }

        public static void AddItem(string refId, int count)
        {
            var itemRef = TableManager.Instance.GetInstance<BBreaker.Data.ItemTable>().Find<BBreaker.Data.Item>(refId);
            // Unknown ids are logged and ignored, so the inventory only gains entries that exist
            // in the item table.
            if (null == itemRef) {
                Log.Error("Invalid item reference - id: " + refId);
                return;
            }

            var itemInstance = FindItemWithReference(refId);
            if (null == itemInstance) {
                itemInstance = new Player.Item();
                itemInstance.m_refId = refId;
                itemInstance.Reference = itemRef;
                s_instance.m_itemInventory.Add(itemInstance);
            }

            // Adds to an existing entry rather than creating a second entry for the same id.
            itemInstance.m_count += count;
        }

        public static bool IsNoAds {
            get {
                return s_instance.m_isNoAds;
            }

            set {
                // The only setter here that saves immediately.
                s_instance.m_isNoAds = value;
                Save();
            }
        }

        public static BBreaker.Data.Reward StarFinalReward {
            get {
                // With a count of 5 and 3 configured rewards the index is 2; the rewards repeat in
                // order as the count grows.
                int index = s_instance.m_starRewardCount % Configure.Instance.m_starFinalRewards.Length;
                return Configure.Instance.m_starFinalRewards[index];
            }
        }

        // Reward - Stage

        public static Player.Stage.State GetClearState(int level)
        {
            // Judged only from the number of stage records: with 3 records level 4 is Play, level
            // 5 and higher NoPlay, and any level up to 3, including padded records with grade 0,
            // is Clear.
            if (level == s_instance.m_stageRecords.Count + 1) {
                return Player.Stage.State.Play;
            }
            else if (level > (s_instance.m_stageRecords.Count + 1)) {
                return Player.Stage.State.NoPlay;
            }

            return Player.Stage.State.Clear;
        }

        public static Player.Stage GetClearInfo(int level)
        {
            // Levels are one-based, so level 1 reads index 0.
            if (level <= s_instance.m_stageRecords.Count) {
                return s_instance.m_stageRecords[level - 1];
            }

            return null;
        }

        public static int ClearLevel(int level, int grade)
        {
            // Skipped levels are padded: with 2 records and level 5, records for levels 3, 4 and 5
            // are added with grade 0.
            if (level > s_instance.m_stageRecords.Count) {
                for (int i = s_instance.m_stageRecords.Count; i < level; ++i) {
                    s_instance.m_stageRecords.Add(new Player.Stage(i + 1));
                }
            }

            Player.Stage info = s_instance.m_stageRecords[level - 1];
            // Only an improvement grants stars: going from grade 1 to 3 adds 2 star points, and a
            // later replay at grade 2 adds none.
            if (info.m_result < grade) {
                PlayerManager.AddStarPoints(grade - info.m_result);
                info.m_result = Mathf.Max(info.m_result, grade);
            }

            // The return value is the grade sum over all records, not just this level's grade.
            int totalStarCount = 0;
            for (int i = 0; i < s_instance.m_stageRecords.Count; ++i) {
                totalStarCount += s_instance.m_stageRecords[i].m_result;
            }

            return totalStarCount;
        }

        public static int GetLastLevel()
        {
            if (0 < s_instance.m_stageRecords.Count) {
                return s_instance.m_stageRecords[s_instance.m_stageRecords.Count - 1].m_level;
            }

            return 0;
        }

        private static int s_availableLevel = 0;

        public static int GetAvailableLevel()
        {
            // Cached; a value of 0 or less falls back to the last recorded level, so
            // SetAvailableLevel(0) forces a refresh. Load, Initialize and Clear leave this cache
            // as it is.
            if (0 >= s_availableLevel) {
                s_availableLevel = GetLastLevel();
            }

            return s_availableLevel;
        }

        public static void SetAvailableLevel(int level)
        {
            s_availableLevel = level;
        }

        public static bool IsPlayable(int level)
        {
            // With records up to level 5, levels 1 through 6 are playable.
            return GetLastLevel() + 1 >= level;
        }

        // Reward - etc.

        public static int GetBestLevel(string type)
        {
            // Records are keyed by the lowercased type; an unknown type reads as level 0.
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            return (null != findRes) ? findRes.m_level : 0;
        }

        public static int UpdateBestLevel(string type, int level)
        {
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            if (null == findRes) {
                findRes = new Player.Score();
                findRes.m_type = type.ToLower();
                s_instance.m_scoreRecords.Add(findRes);
            }

            // Keeps the higher value and returns the stored best, creating the record on first
            // use.
            if (findRes.m_level < level) {
                findRes.m_level = level;
            }

            return findRes.m_level;
        }

        public static uint GetBestScore(string type)
        {
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            return (null != findRes) ? findRes.m_score : 0;
        }

        public static uint UpdateBestScore(string type, uint score)
        {
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            if (null == findRes) {
                findRes = new Player.Score();
                findRes.m_type = type.ToLower();
                s_instance.m_scoreRecords.Add(findRes);
            }

            // Keeps the higher score and returns the stored best, so a lower score leaves the
            // record unchanged.
            if (findRes.m_score < score) {
                findRes.m_score = score;
            }

            return findRes.m_score;
        }

        public static uint GetCumulativeScore(string type)
        {
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            return (null != findRes) ? findRes.m_cumulativeScore : 0;
        }

        public static uint AddCumulativeScore(string type, uint score)
        {
            var findRes = s_instance.m_scoreRecords.Find(a => { return a.m_type == type.ToLower(); });
            if (null == findRes) {
                findRes = new Player.Score();
                findRes.m_type = type.ToLower();
                s_instance.m_scoreRecords.Add(findRes);
            }

            // Accumulates every score for the type, unlike the best score, which keeps only the
            // maximum.
            findRes.m_cumulativeScore += score;

            return findRes.m_cumulativeScore;
        }
    }
}
