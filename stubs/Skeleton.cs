// Stand-in skeleton (generated): types the mod names; members live in the files beside it.
namespace TMPro {
  public partial class TextMeshPro {}
}
namespace DiskCardGame {
  public partial class AbilityIconInteractable {}
  public partial class AbilityPageContent {}
  public partial class AudioController {}
  public partial class BoonData {}
  public partial class BoonsUtil {}
  public partial class BountyHunterInfo {}
  public partial class CardBattleNodeData {}
  public partial class CardChoice {}
  public partial class CardChoicesNodeData {}
  public partial class CardDisplayer {}
  public partial class CardDisplayer3D {}
  public partial class CardDrawPiles3D {}
  public partial class CardRemoveSequencer {}
  public partial class CharacterFace {}
  public partial class Deck {}
  public partial class DeckTrialSequencer {}
  public partial class DialogueEventStrings {}
  public partial class DuplicateMergeSequencer {}
  public partial class EncounterBuilder {}
  public partial class EncounterData {}
  public partial class HintsHandler {}
  public partial class LiveRenderCard {}
  public partial class MainInputInteractable {}
  public partial class Opponent {}
  public partial class Part1CardChoiceGenerator {}
  public partial class Part1CardDrawPiles {}
  public partial class Part1RareChoiceGenerator {}
  public partial class RuleBookController {}
  public partial class RunState {}
  public partial class SelectableCard {}
  public partial class SelectableCardArray {}
  public partial class SteelTrap {}
}
namespace InscryptionAPI.Card {
  public partial class ExtendedActivatedAbilityBehaviour {}
}
namespace InscryptionAPI.CardCosts {
  public partial class CustomCardCost {}
}
namespace DiskCardGame {
}
namespace InscryptionAPI.Triggers {
  // The API's extra triggers; the game stand-in asks every card on the board.
  public partial interface IGetOpposingSlots { bool RespondsToGetOpposingSlots(); System.Collections.Generic.List<DiskCardGame.CardSlot> GetOpposingSlots(System.Collections.Generic.List<DiskCardGame.CardSlot> originalSlots, System.Collections.Generic.List<DiskCardGame.CardSlot> otherAddedSlots); bool RemoveDefaultAttackSlot(); }
  public partial interface IOnCardDealtDamageDirectly { bool RespondsToCardDealtDamageDirectly(DiskCardGame.PlayableCard attacker, DiskCardGame.CardSlot opposingSlot, int damage); System.Collections.IEnumerator OnCardDealtDamageDirectly(DiskCardGame.PlayableCard attacker, DiskCardGame.CardSlot opposingSlot, int damage); }
  public partial interface IOnPostSingularSlotAttackSlot { bool RespondsToPostSingularSlotAttackSlot(DiskCardGame.CardSlot attackingSlot, DiskCardGame.CardSlot targetSlot); System.Collections.IEnumerator OnPostSingularSlotAttackSlot(DiskCardGame.CardSlot attackingSlot, DiskCardGame.CardSlot targetSlot); }
  public partial interface IPassiveAttackBuff { int GetPassiveAttackBuff(DiskCardGame.PlayableCard target); }
  public partial interface IPassiveHealthBuff { int GetPassiveHealthBuff(DiskCardGame.PlayableCard target); }
}
namespace Pixelplacement { public partial class Tween {} }
namespace InscryptionAPI.Helpers { public static partial class TextureHelper {} }
namespace InscryptionAPI.Helpers.Extensions { public static partial class Ext {} }
namespace InscryptionAPI.TextureLoading { public static partial class TL {} }
namespace InscryptionAPI.Saves { public static partial class ModdedSaveManager {} }
namespace InscryptionAPI.Guid { public static partial class GuidManager {} }
namespace InscryptionAPI.Sound { public static partial class SoundManager {} }
namespace InscryptionAPI.Encounters { public static partial class EncounterManager {} }
namespace InscryptionAPI.TalkingCards { internal class _InscryptionAPI_TalkingCards {} }
namespace InscryptionAPI.TalkingCards.Helpers { internal class _InscryptionAPI_TalkingCards_Helpers {} }
namespace InscryptionAPI.TalkingCards.Create { internal class _InscryptionAPI_TalkingCards_Create {} }
namespace InscryptionAPI.TalkingCards.Animation { internal class _InscryptionAPI_TalkingCards_Animation {} }
