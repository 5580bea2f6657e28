/*
 * Declares a listener for callbacks named by string, either bare or carrying one int, float,
 * string or object value.
 */
using UnityEngine;

public interface ICallbackListener
{
    //
    // Callback
    //
    
    void vCallback( string szCallback );
    void vCallback( string szCallback, int nData );
    void vCallback( string szCallback, float fData );
    void vCallback( string szCallback, string szData );
    /// <summary>
    /// Object resolves to UnityEngine.Object through the using directive, not System.Object.
    /// </summary>
    void vCallback( string szCallback, Object poObject );
} // ICallbackListener
