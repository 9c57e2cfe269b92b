// Stand-in for the game's ability look-ups (engine stand-in: holds state, no game rules).
using UnityEngine;

namespace DiskCardGame
{
    public enum AbilityMetaCategory { Part1Rulebook, Part1Modular, Part3Rulebook, Part3Modular, GrimoraRulebook, MagnificusRulebook }

    public static partial class AbilitiesUtil
    {
        // A blank icon named after the ability; nothing is loaded.
        public static Texture LoadAbilityIcon(string abilityName, bool fillerAbility = false, bool something = false) => new Texture2D(49, 49) { name = abilityName };
    }
}
