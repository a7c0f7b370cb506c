/*
 * Starting values for a player: soft currency, the active pen and ad settings. The parameterless
 * constructor leaves every field at its default.
 */
using UnityEngine;

public class InitialData 
{
	public int softCurrency;
	public string activePen;

	public bool adsActive;
	public int adsResultPopupMod;
	public int adsLevelSelectorMod;
	public int adsSettingsMod;
	public bool isChartboostActive;

    public InitialData() {}

	public InitialData(int softCurrency, string activePen)
	{
		this.softCurrency = softCurrency;
		this.activePen = activePen;
	}
}
