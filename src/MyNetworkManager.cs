/*
 * An empty NetworkManager subclass that keeps all of the base behavior.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MyNetworkManager : NetworkManager {
}
