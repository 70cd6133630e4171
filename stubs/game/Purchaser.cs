// Stand-in for the store client (billing is not here): nothing is ever paid and nothing can be restored.
using System;
using UnityEngine;

public class Purchaser : MonoBehaviour
{
	public static Purchaser I;
	public bool is_initialized;

	void Awake() { I = this; }

	public void InitializePurchasing()
	{
		if (is_initialized) return;
		is_initialized = true;
		Console.WriteLine("[store] purchasing initialised");
	}

	public void BuyProductID(string product_id) { Console.WriteLine("[store] buy " + product_id + ": not paid"); }

	public void RestorePurchases()
	{
		Console.WriteLine("[store] restore: nothing to restore");
		Menu.I.ShowRestorePurchasesWindow(false);
	}
}
