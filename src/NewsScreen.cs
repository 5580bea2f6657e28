/*
 * Component for the news screen; its Start hook is empty.
 */
using UnityEngine;


public class NewsScreen : CBaseComponent
{
    public NewsScreen()
        : base()
    {
    }

    private void Start()
    {
    }
}
