/*
 * Builds FTN_Chimera, a plain 1/1 card with its own art.
 */
using DiskCardGame;

namespace FTN;

internal static class Chimera
{
	internal static void Init()
	{
		CardInfo cardInfo = CardTools.New("FTN_Chimera", "Chimera", 1, 1);
		CardTools.Art(cardInfo, "Chimera.png");
	}
}
