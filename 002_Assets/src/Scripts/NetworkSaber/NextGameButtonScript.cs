/*
 * Each frame shows the next-game button only once the network manager reports every send done, and
 * shows the wait object otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

using com.belvaro.rtnetwork;

public class NextGameButtonScript : MonoBehaviour {

    public GameObject actualButton;
    public GameObject waitObject;

    public RTNetworkManager networkManager;

	// Update is called once per frame
	void Update () {
        bool allSent = networkManager.IsAllSent;
        actualButton.SetActive(allSent);
        waitObject.SetActive(!allSent);
	}
}
