using DiskCardGame;
using Xunit;

public class UtilTests
{
    [Fact]
    public void PropNamesACardThatGetCardFindsAndPlaySoundReachesTheGameList()
    {
        Game.Battle();
        CardInfo grin = FTN.Util.GetCard(FTN.Util.Prop(CardLoader.GetCardByName("FTN_Cheshire"), "AfterlifeOverride"));
        Assert.Equal("FTN_CheshireGrin", grin.name);
        Assert.Null(FTN.Util.GetCard(FTN.Util.Prop(grin, "AfterlifeOverride")));

        FTN.Util.PlaySound(grin, "FTN_SurgeSound");
        Assert.Equal("FTN_SurgeSound", AudioController.Instance.played[^1]);
        Assert.Equal("FTN_SurgeSound", AudioController.Instance.GetAudioClip("FTN_SurgeSound").name);
    }
}
