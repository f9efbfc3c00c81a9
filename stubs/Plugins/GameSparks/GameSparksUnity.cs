// Stand-in for the GameSparks SDK's GameSparksUnity component: starts the static connection to
// the stand-in server at Start and delivers responses and messages on the main thread in Update.
// The connection outlives the component (a destroyed duplicate leaves it alone).
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
    void Start()
    {
        GS.start();
    }

    void Update()
    {
        GS.deliver();
    }
}
