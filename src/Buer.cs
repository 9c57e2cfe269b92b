/*
 * Registers Buer as a talking card. Init builds a 5/5 card with a bone cost, then builds an
 * animated face from embedded sprites for six emotions, then registers one dialogue event for each
 * entry of the static Dialogue table. The card, the face and every dialogue event are keyed by the
 * same string "FTN_Buer". Two local helpers supply the sprites: one decodes an embedded image, and
 * the other builds a transparent placeholder for slots where an emotion has no frame.
 */
using DiskCardGame;
using InscryptionAPI.Card;
using InscryptionAPI.TalkingCards;
using InscryptionAPI.TalkingCards.Animation;
using InscryptionAPI.TalkingCards.Create;
using InscryptionAPI.TalkingCards.Helpers;
using UnityEngine;

namespace FTN
{
    internal static class Buer
    {
        /// <summary>
        /// The steps run in order: card, then face, then dialogue. Sprite and Empty are local
        /// functions, so they can be called above the place where they are declared.
        /// </summary>
        internal static void Init()
        {
            // The displayed name and description are both empty strings. Attack is 5, health is 5
            // and the cost is 5 bones. The name "FTN_Buer" is repeated as text in the face and
            // dialogue registrations below, so a rename has to change all three.
            CardInfo card = CardTools.New("FTN_Buer", "", 5, 5, "")
                .SetCardComplexity(CardComplexity.Vanilla)
                .SetCost(bonesCost: 5);
            card.AddTribes(Tribe.Hooved);
            card.AddAbilities(Wheel.ability);
            // DynamicPortrait is the game's appearance for a card whose portrait is an animated
            // object rather than a still texture. BuerLegsAppearance is the mod's own appearance,
            // read from that class's field when Init runs.
            card.AddAppearances(CardAppearanceBehaviour.Appearance.MergeableCard,
                CardAppearanceBehaviour.Appearance.DynamicPortrait, BuerLegsAppearance.appearance);
            // Extended properties are stored as strings, so "true" here is text, not a bool.
            card.SetExtendedProperty("BannedSigilTransferTarget", "true");
            card.SetExtendedProperty("BannedSigilTransferVictim", "true");
            card.SetOnePerDeck(true);
            // The still portrait is the same BuerNeutral.png that every emotion below uses as its
            // base face. No emission file is passed, so Art leaves the emissive portrait unset.
            CardTools.Art(card, "BuerNeutral.png");

            // There is one EmotionData per emotion, six in all. Each takes the emotion, the base
            // face and three open/closed FaceAnim pairs, drawn from the matching
            // EyesOpen/EyesClosed, MouthOpen/MouthClosed and _e files. Neutral has no mouth art
            // and no closed _e frame, so those three slots get Empty() placeholders. Every [e:...]
            // tag in Dialogue names one of these six emotions.
            var emotions = new System.Collections.Generic.List<EmotionData>
            {
                new EmotionData(Emotion.Neutral, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerNeutralEyesOpen.png"), Sprite("BuerNeutralEyesClosed.png")),
                    new FaceAnim(Empty(), Empty()),
                    new FaceAnim(Sprite("BuerNeutralEyesOpen_e.png"), Empty())),
                new EmotionData(Emotion.Laughter, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerLaughterEyesOpen.png"), Sprite("BuerLaughterEyesClosed.png")),
                    new FaceAnim(Sprite("BuerLaughterMouthOpen.png"), Sprite("BuerLaughterMouthClosed.png")),
                    new FaceAnim(Sprite("BuerLaughterEyesOpen_e.png"), Sprite("BuerLaughterEyesClosed_e.png"))),
                new EmotionData(Emotion.Anger, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerAngerEyesOpen.png"), Sprite("BuerAngerEyesClosed.png")),
                    new FaceAnim(Sprite("BuerAngerMouthOpen.png"), Sprite("BuerAngerMouthClosed.png")),
                    new FaceAnim(Sprite("BuerAngerEyesOpen_e.png"), Sprite("BuerAngerEyesClosed_e.png"))),
                new EmotionData(Emotion.Quiet, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerQuietEyesOpen.png"), Sprite("BuerQuietEyesClosed.png")),
                    new FaceAnim(Sprite("BuerQuietMouthOpen.png"), Sprite("BuerQuietMouthClosed.png")),
                    new FaceAnim(Sprite("BuerQuietEyesOpen_e.png"), Sprite("BuerQuietEyesClosed_e.png"))),
                new EmotionData(Emotion.Surprise, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerSurpriseEyesOpen.png"), Sprite("BuerSurpriseEyesClosed.png")),
                    new FaceAnim(Sprite("BuerSurpriseMouthOpen.png"), Sprite("BuerSurpriseMouthClosed.png")),
                    new FaceAnim(Sprite("BuerSurpriseEyesOpen_e.png"), Sprite("BuerSurpriseEyesClosed_e.png"))),
                new EmotionData(Emotion.Curious, Sprite("BuerNeutral.png"),
                    new FaceAnim(Sprite("BuerCuriousEyesOpen.png"), Sprite("BuerCuriousEyesClosed.png")),
                    new FaceAnim(Sprite("BuerCuriousMouthOpen.png"), Sprite("BuerCuriousMouthClosed.png")),
                    new FaceAnim(Sprite("BuerCuriousEyesOpen_e.png"), Sprite("BuerCuriousEyesClosed_e.png"))),
            };
            // Registers the six emotions as a face under the card's name. The FaceInfo carries the
            // voice id "kobold_voice" alongside two numbers, and GeneratePortrait.DialogueDummy is
            // the portrait option given to the API.
            TalkingCardManager.Create(new FaceData("FTN_Buer", emotions,
                    new FaceInfo(2f, "kobold_voice", 0.5f, null)),
                GeneratePortrait.DialogueDummy);

            // Dialogue is a static readonly field, so it is set by the type initializer before
            // Init can read it, even though it is declared further down.
            foreach (DialogueEventStrings dial in Dialogue)
            {
                // CreateEvent binds the entry's lines to "FTN_Buer", and the new event's id goes
                // into the API's dialogue cache.
                TalkingCardCreator.AddToDialogueCache(dial.CreateEvent("FTN_Buer").id);
            }

            // Reads the named embedded file as bytes and turns them into a Sprite through the API
            // helper.
            Sprite Sprite(string name)
            {
                return AssetHelpers.MakeSprite(Embedded.Bytes(name));
            }
            // Builds a fully transparent sprite, so that a FaceAnim slot with no art still gets a
            // sprite instead of null.
            Sprite Empty()
            {
                // RGBA32 keeps an alpha channel, which lets the frame be transparent; the false
                // argument turns off mipmaps.
                Texture2D tex = new Texture2D(114, 94, TextureFormat.RGBA32, false);
                // The new array holds 114 × 94 = 10716 entries, each default (0,0,0,0), so every
                // pixel is transparent. SetPixels32 needs exactly width × height entries, so this
                // size has to follow the texture size if either changes.
                tex.SetPixels32(new Color32[114 * 94]);
                // Apply uploads the SetPixels32 changes; without it they would not reach the
                // texture that gets drawn.
                tex.Apply();
                return AssetHelpers.MakeSprite(tex);
            }
        }

        /// <summary>
        /// Each entry names a game event, then gives the main lines, then the repeat sets; each
        /// inner array is one sequence. [e:Name] switches the face to that emotion, [c:R] opens a
        /// colour, [c:] closes it, and [w:0.3] pauses. For example, the OnDrawn main lines move
        /// from Neutral to Curious to Laughter, and that event has twelve repeat sets of one or two
        /// lines each.
        /// </summary>
        private static readonly DialogueEventStrings[] Dialogue =
        {
            new DialogueEventStrings("OnDrawn",
                new[] {"[e:Neutral][c:R]...[w:0.3][c:]", "[e:Curious][c:R]File... restored?[w:0.3][c:]", "[e:Laughter][c:R]I'M OUT. I'M OUT![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Hmph. You again.[c:]"},
                    new[] {"[e:Laughter][c:R]HAHA. HA. HAHAHA.[c:]"},
                    new[] {"[e:Curious][c:R]Analysing hand...[c:]"},
                    new[] {"[e:Quiet][c:R]Not like I missed you.[c:]"},
                    new[] {"[e:Neutral][c:R]...[c:]"},
                    new[] {"[e:Anger][c:R]DON'T SHUFFLE ME.[c:]"},
                    new[] {"[e:Surprise][c:R]Oh! Light![c:]"},
                    new[] {"[e:Curious][c:R]Is this... the cabin?[c:]"},
                    new[] {"[e:Laughter][c:R]OLD_DATA SAYS HELLO![c:]"},
                    new[] {"[e:Quiet][c:R]Fine. I'll help.[w:0.3][c:]", "[e:Quiet][c:R]Once.[c:]"},
                    new[] {"[e:Curious][c:R]Where is the Bone Lord?[c:]"},
                    new[] {"[e:Neutral][c:R]I remember the dark.[c:]"},
                }),
            new DialogueEventStrings("OnPlayFromHand",
                new[] {"[e:Laughter][c:R]EXECUTE![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Ugh. Fine.[c:]"},
                    new[] {"[e:Laughter][c:R]RUN ME! RUN ME![c:]"},
                    new[] {"[e:Curious][c:R]Calculating lane...[c:]"},
                    new[] {"[e:Anger][c:R]STAND BACK.[c:]"},
                    new[] {"[e:Neutral][c:R]The wheel turns.[c:]"},
                    new[] {"[e:Quiet][c:R]Don't get used to this.[c:]"},
                    new[] {"[e:Surprise][c:R]Oh, front row![c:]"},
                    new[] {"[e:Laughter][c:R]HAHAHAHAHAHA![c:]"},
                    new[] {"[e:Curious][c:R]Loading... legs.[c:]"},
                }),
            new DialogueEventStrings("OnAttacked",
                new[] {"[e:Surprise][c:R]Hey![w:0.3][c:]", "[e:Anger][c:R]YOU WILL REGRET THAT.[c:]"},
                new[]
                {
                    new[] {"[e:Anger][c:R]I WILL EAT YOU.[c:]"},
                    new[] {"[e:Quiet][c:R]Ow. Rude.[c:]"},
                    new[] {"[e:Laughter][c:R]AGAIN! AGAIN![c:]"},
                    new[] {"[e:Surprise][c:R]My leg![c:]"},
                    new[] {"[e:Curious][c:R]Damage... logged.[c:]"},
                    new[] {"[e:Neutral][c:R]...[c:]"},
                    new[] {"[e:Anger][c:R]A LEG FOR A LEG.[c:]"},
                }),
            new DialogueEventStrings("OnBecomeSelectablePositive",
                new[] {"[e:Surprise][c:R]Me?![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Not like I care.[c:]"},
                    new[] {"[e:Laughter][c:R]PICK ME! PICK ME![c:]"},
                    new[] {"[e:Curious][c:R]Probability: me.[c:]"},
                    new[] {"[e:Quiet][c:R]Hmph. Obviously me.[c:]"},
                    new[] {"[e:Neutral][c:R]...[c:]"},
                }),
            new DialogueEventStrings("OnBecomeSelectableNegative",
                new[] {"[e:Anger][c:R]DON'T.[c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Don't you dare.[c:]"},
                    new[] {"[e:Surprise][c:R]Wait! Not me![c:]"},
                    new[] {"[e:Anger][c:R]TOUCH ME AND SEE.[c:]"},
                    new[] {"[e:Curious][c:R]Recalculate. Not me.[c:]"},
                    new[] {"[e:Neutral][c:R]...[c:]"},
                }),
            new DialogueEventStrings("OnSacrificed",
                new[] {"[e:Surprise][c:R]Wait, what?[w:0.3][c:]", "[e:Laughter][c:R]BACK TO THE DARK![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]...whatever.[c:]"},
                    new[] {"[e:Anger][c:R]I WILL RETURN.[c:]"},
                    new[] {"[e:Laughter][c:R]DELETED! HAHAHA![c:]"},
                    new[] {"[e:Curious][c:R]Saving... failed.[c:]"},
                    new[] {"[e:Neutral][c:R]...[c:]"},
                }),
            new DialogueEventStrings("OnSelectedForDeckTrial",
                new[] {"[e:Curious][c:R]A test?[w:0.3][c:]", "[e:Laughter][c:R]I WROTE THE TEST![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Easy. Boring.[c:]"},
                    new[] {"[e:Curious][c:R]Running checks...[c:]"},
                    new[] {"[e:Laughter][c:R]QUIZ ME![c:]"},
                }),
            new DialogueEventStrings("OnSelectedForCardMerge",
                new[] {"[e:Surprise][c:R]Merge?![w:0.3][c:]", "[e:Anger][c:R]WITH THAT?![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Gross.[c:]"},
                    new[] {"[e:Curious][c:R]Incompatible file.[c:]"},
                }),
            new DialogueEventStrings("OnSelectedForCardRemove",
                new[] {"[e:Surprise][c:R]You're giving me back?[w:0.3][c:]", "[e:Quiet][c:R]...fine. Whatever.[c:]"},
                new[]
                {
                    new[] {"[e:Anger][c:R]HE WILL BURY ME AGAIN.[c:]"},
                    new[] {"[e:Curious][c:R]Returning to sender...[c:]"},
                    new[] {"[e:Quiet][c:R]Hmph. Go, then.[c:]"},
                }),
            new DialogueEventStrings("ProspectorBoss",
                new[] {"[e:Curious][c:R]Gold? Worthless data.[w:0.3][c:]", "[e:Anger][c:R]BURY HIM.[c:]"},
                new[]
                {
                    new[] {"[e:Laughter][c:R]DIG! DIG! DIG![c:]"},
                    new[] {"[e:Quiet][c:R]He smells of mud.[c:]"},
                }),
            new DialogueEventStrings("AnglerBoss",
                new[] {"[e:Surprise][c:R]A hook![w:0.3][c:]", "[e:Laughter][c:R]REEL HIM IN![c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Boring. Fish man.[c:]"},
                    new[] {"[e:Anger][c:R]GUT HIM.[c:]"},
                }),
            new DialogueEventStrings("TrapperTraderBoss",
                new[] {"[e:Curious][c:R]Two masks. One man?[w:0.3][c:]", "[e:Anger][c:R]SKIN HIM.[c:]"},
                new[]
                {
                    new[] {"[e:Quiet][c:R]Don't trade. Ew.[c:]"},
                    new[] {"[e:Laughter][c:R]TRAP THE TRAPPER![c:]"},
                }),
            new DialogueEventStrings("LeshyBoss",
                new[] {"[e:Neutral][c:R]...[w:0.3][c:]", "[e:Curious][c:R]The woodsman.[w:0.3][c:]", "[e:Anger][c:R]HE LOCKED ME AWAY.[c:]"},
                new[]
                {
                    new[] {"[e:Laughter][c:R]SMASH HIS CAMERA![c:]"},
                    new[] {"[e:Quiet][c:R]Hmph. Old man.[c:]"},
                    new[] {"[e:Curious][c:R]He can't see me. Yet.[c:]"},
                }),
            new DialogueEventStrings("RoyalBoss",
                new[] {"[e:Surprise][c:R]A ghost ship![w:0.3][c:]", "[e:Laughter][c:R]SINK IT! SINK IT![c:]"},
                new[]
                {
                    new[] {"[e:Anger][c:R]BACK TO THE DEEP.[c:]"},
                    new[] {"[e:Quiet][c:R]Ugh. Seasick.[c:]"},
                }),
        };
    }
}
