// Stand-in for the support SDK (SalesForce): it only logs.
public static class KSDK
{
	public static void OpenSaleForce()
	{
		UnityEngine.Debug.Log("KSDK.OpenSaleForce");
	}
}
