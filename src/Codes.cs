/*
 * Stores a fixed table of unlockable bonus codes, keyed by an integer hash of the code text,
 * together with a global switch. UnlockCode hashes the text the player enters, marks a match as
 * unlocked, and records the entered text. CodeBonus builds a display message for a given hash.
 * GetBonusTypeTotal adds up the unlocked bonuses for a batting or bowling category, and it returns
 * 0 while the codes are disabled unless the caller overrides that. The JsonProperty fields carry
 * the unlock state through serialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class Codes {
    /// <summary>
    /// A Both code counts toward both the Batting total and the Bowling total.
    /// </summary>
    [System.Serializable]
    public enum CodeType
    {
        Batting,
        Bowling,
        Both
    }

    [System.Serializable]
    public class GameCode
    {
        [JsonProperty]
        public float Bonus;
        [JsonProperty]
        public CodeType Type;
        [JsonProperty]
        public bool Unlocked;
        [JsonProperty]
        public string CodeEntered;

        /// <summary>
        /// A new code starts locked, and CodeEntered stays null until UnlockCode fills it in.
        /// </summary>
        public GameCode(float b, CodeType t)
        {
            Bonus = b;
            Type = t;
            Unlocked = false;
        }
    }

    /// <summary>
    /// When this is false, GetBonusTypeTotal returns 0 unless ignoreEnabled is set, but the unlock
    /// state itself is kept.
    /// </summary>
    [JsonProperty]
    public bool Enabled;
    [JsonProperty]
    public Dictionary<int, GameCode> GameCodes;

    public Codes()
    {
        // The table holds only hashes, never the code text. Every entry adds 0.05, and there are
        // 20 batting, 20 bowling and 10 Both entries. Dictionary.Add throws if a key appears
        // twice, so each new hash must be unique.
        var codes = new Dictionary<int, GameCode>();
        codes.Add(-568212366, new GameCode(0.05f, CodeType.Batting));
        codes.Add(75954119, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-161020591, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1299770149, new GameCode(0.05f, CodeType.Batting));
        codes.Add(514146775, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1400814674, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1990729702, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1721321974, new GameCode(0.05f, CodeType.Batting));
        codes.Add(208889277, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1655669050, new GameCode(0.05f, CodeType.Batting));
        codes.Add(1468612249, new GameCode(0.05f, CodeType.Batting));
        codes.Add(1107216447, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-1932154662, new GameCode(0.05f, CodeType.Batting));
        codes.Add(831103916, new GameCode(0.05f, CodeType.Batting));
        codes.Add(1480865117, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-571616601, new GameCode(0.05f, CodeType.Batting));
        codes.Add(1218153108, new GameCode(0.05f, CodeType.Batting));
        codes.Add(167973672, new GameCode(0.05f, CodeType.Batting));
        codes.Add(796163263, new GameCode(0.05f, CodeType.Batting));
        codes.Add(-365598077, new GameCode(0.05f, CodeType.Batting));

        codes.Add(736579784, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-799582632, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(2014787944, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-1598650212, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1903897143, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(333196760, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1282724597, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(270600815, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(358559112, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1733919030, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-69369426, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-2091344122, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-490669831, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-632236057, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1506173810, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-1828044142, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1758679467, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(1687525347, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-1747702895, new GameCode(0.05f, CodeType.Bowling));
        codes.Add(-681140718, new GameCode(0.05f, CodeType.Bowling));

        codes.Add(-1286187195, new GameCode(0.05f, CodeType.Both));
        codes.Add(197094791, new GameCode(0.05f, CodeType.Both));
        codes.Add(1161484641, new GameCode(0.05f, CodeType.Both));
        codes.Add(1637084298, new GameCode(0.05f, CodeType.Both));
        codes.Add(-1176143002, new GameCode(0.05f, CodeType.Both));
        codes.Add(-1935024948, new GameCode(0.05f, CodeType.Both));
        codes.Add(1534809421, new GameCode(0.05f, CodeType.Both));
        codes.Add(1621432121, new GameCode(0.05f, CodeType.Both));
        codes.Add(-354655205, new GameCode(0.05f, CodeType.Both));
        codes.Add(-1735420670, new GameCode(0.05f, CodeType.Both));

        GameCodes = codes;
        Enabled = true;
    }

    public int UnlockCode(string code)
    {
        // The lookup only matches if this hashing is the same as the one used to produce the keys
        // in the constructor.
        int hash = StringExtensions.ToHash(code, true);

        // The method returns -1 for an unknown code and 0 for a code that is already unlocked.
        // Otherwise it returns the hash, which the caller can pass to CodeBonus.
        if (GameCodes.ContainsKey(hash))
        {
            if(GameCodes[hash].Unlocked)
            {
                return 0;
            }

            // GameCode is a class, so setting fields through the indexer changes the stored entry
            // in place.
            GameCodes[hash].Unlocked = true;
            GameCodes[hash].CodeEntered = code;
            return hash;
        }

        return -1;
    }

    public string CodeBonus(int hash)
    {
        if (GameCodes.ContainsKey(hash))
        {
            // A Bonus of 0.05 gives 5, so the message for a batting code reads "5% power to
            // Batting".
            string message = GameCodes[hash].Bonus * 100.0f + "% power to ";
            if (GameCodes[hash].Type != CodeType.Both)
            {
                // ToString gives the enum name, either Batting or Bowling.
                message += GameCodes[hash].Type.ToString();
            }
            else
            {
                message += "Batting and Bowling";
            }
            return message;
        }

        // An unknown hash produces an empty message and no exception.
        return string.Empty;
    }

    public float GetBonusTypeTotal(Codes.CodeType type, bool ignoreEnabled = false)
    {
        if(!Enabled && !ignoreEnabled)
        {
            return 0.0f;
        }

        float total = 0.0f;
        foreach (var kvp in GameCodes)
        {
            var code = kvp.Value;

            // Both codes count for either requested type. If type is Both, only Both codes match,
            // because both sides of the test then compare against Both.
            if (code.Type == type || code.Type == CodeType.Both)
            {
                if(code.Unlocked)
                {
                    total += code.Bonus;
                }
            }
        }

        // When everything is unlocked, batting comes to 30 codes × 0.05 = 1.5, and the clamp caps
        // it at 1.0.
        return Mathf.Clamp(total, 0.0f, 1.0f);
    }

    /// <summary>
    /// This only flips the switch, so codes that are already unlocked stay unlocked.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        Enabled = enabled;
    }
}
