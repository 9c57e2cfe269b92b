/*
 * The private SFX list is swapped for an empty list through Traverse. A lookup of any of the mod's
 * clip names then refills it with every custom clip exactly once, even across lookups. When the
 * list is replaced again, the clips are added back into the new list.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class SoundTests
{
    [Fact]
    public void ModClipsJoinTheGameSoundListOnceAndAgainWhenTheListIsReplaced()
    {
        Game.Start();
        var sfx = Traverse.Create(AudioController.Instance).Field<List<AudioClip>>("SFX");
        sfx.Value = new List<AudioClip>();
        Assert.NotNull(AudioController.Instance.GetAudioClip("ShuckOmen"));
        AudioController.Instance.GetAudioClip("Fortune");
        Assert.Equal(FTN.Plugin.CustomClips.Count, sfx.Value.Count);
        Assert.Single(sfx.Value, c => c.name == "BuerWheel");

        sfx.Value = new List<AudioClip>();
        Assert.NotNull(AudioController.Instance.GetAudioClip("FriendArrives"));
    }
}
