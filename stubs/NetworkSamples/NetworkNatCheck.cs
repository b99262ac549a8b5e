// Stand-in for the Unity networking-sample NAT test script NetworkNatCheck: runs Network.TestConnection until it settles and keeps the result, a message and whether NAT punch-through is needed.
using UnityEngine;

/// <summary>
/// Calls Network.TestConnection on each Update until it returns any status but Undetermined, then
/// stops. It keeps that status, a message for it and whether NAT punch-through is needed; that flag
/// is left as it was when the public IP has no server started.
/// </summary>
public class NetworkNatCheck : MonoBehaviour
{
	public ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	public string testMessage = "Testing network connection capabilities.";
	public bool useNat = false;

	private bool m_doneTesting = false;

	void Update()
	{
		if (!m_doneTesting)
		{
			TestConnection();
		}
	}

	private void TestConnection()
	{
		connectionTestResult = Network.TestConnection();
		switch (connectionTestResult)
		{
			case ConnectionTesterStatus.Error:
				testMessage = "Problem determining NAT capabilities";
				m_doneTesting = true;
				break;
			case ConnectionTesterStatus.Undetermined:
				testMessage = "Undetermined NAT capabilities";
				break;
			case ConnectionTesterStatus.PublicIPIsConnectable:
				testMessage = "Directly connectable public IP address.";
				useNat = false;
				m_doneTesting = true;
				break;
			case ConnectionTesterStatus.PublicIPPortBlocked:
				testMessage = "Non-connectable public IP address, running without NAT punch-through.";
				useNat = false;
				m_doneTesting = true;
				break;
			case ConnectionTesterStatus.PublicIPNoServerStarted:
				testMessage = "Public IP address but server not initialized, start a server to test.";
				m_doneTesting = true;
				break;
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				testMessage = "Limited NAT punch-through capabilities.";
				useNat = true;
				m_doneTesting = true;
				break;
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				testMessage = "NAT punch-through capable.";
				useNat = true;
				m_doneTesting = true;
				break;
			default:
				testMessage = "Error in test routine, got " + connectionTestResult;
				m_doneTesting = true;
				break;
		}
	}
}
