/*
 * Requests five music assets at start. As each arrives it is instantiated, kept across scene
 * loads, and its AudioSource is handed to the lobby or client by id: 0 is the menu theme, 1 the
 * loading music, 3 victory and 4 defeat. Asset 2 is instantiated but not assigned.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class RCMusicScript : MonoBehaviour
{
    public DynamicAssets gameAssets;

    public virtual void Start()
    {
        gameAssets.loadAsset(0);
        gameAssets.loadAsset(1);
        gameAssets.loadAsset(2);
        gameAssets.loadAsset(3);
        gameAssets.loadAsset(4);
    }

    /// <summary>
    /// Called by name through the OnAssetLoaded message sent by DynamicAssets.
    /// </summary>
    public virtual void OnAssetLoaded(int id)
    {
        GameObject g = null;
        g = Instantiate(gameAssets.dynamicAssets[id].gameObject);
        DontDestroyOnLoad(g);
        if (id == 0)
        {
            LobbyController.theInstance.mainThemeMusic = (AudioSource)g.GetComponent(typeof(AudioSource));
            // Volume starts at 0; menu music starts after 2 seconds only while disconnected.
            LobbyController.theInstance.mainThemeMusic.volume = 0;
            if (NetworkFunctions.network.peerType == UnityEngine.NetworkPeerType.Disconnected && (bool)(LobbyController.theInstance.mainThemeMusic))
            {
                LobbyController.theInstance.StartCoroutine(LobbyController.theInstance.startMenuMusic(2f));
            }
        }
        else if (id == 1)
        {
            LobbyController.theInstance.loadingMusic = (AudioSource)g.GetComponent(typeof(AudioSource));
            LobbyController.theInstance.loadingMusic.volume = 0;
            // Loading music starts only while connected or still connecting.
            if (NetworkFunctions.network.peerType != UnityEngine.NetworkPeerType.Disconnected || ClientScript.isConnecting)
            {
                if ((bool)(LobbyController.theInstance.loadingMusic))
                {
                    LobbyController.theInstance.StartCoroutine(LobbyController.theInstance.startLoadingMusic());
                }
            }
        }
        else if (id == 2)
        {
        }
        else if (id == 3)
        {
            ClientScript.victoryMusic = (AudioSource)g.GetComponent(typeof(AudioSource));
        }
        else if (id == 4)
        {
            ClientScript.defeatMusic = (AudioSource)g.GetComponent(typeof(AudioSource));
        }
    }

    public virtual void Main()
    {
    }
}
