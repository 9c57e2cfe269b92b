/*
 * Sets the title, description, texture and Leshy pack category of the Neverwhere pack on the
 * PackInfo fetched for the key "FTN".
 */
using Infiniscryption.PackManagement;
using UnityEngine;

namespace FTN;

internal static class NeverwherePack
{
	internal static void Create()
	{
		PackInfo packInfo = PackManager.GetPackInfo<PackInfo>("FTN");
		packInfo.Title = "Neverwhere Pack";
		// The bracketed tokens are literal text in this string, not C# interpolation.
		packInfo.Description = "An eclectic pack of additional rare cards, [count] cards, f.e. [randomcard], [randomcard], and [randomcard].";
		packInfo.SetTexture(Embedded.Texture("NeverwherePack.png"));
		packInfo.ValidFor.Add(PackInfo.PackMetacategory.LeshyPack);
	}

}
