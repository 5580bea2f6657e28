/*
 * Declares enter, stay and exit notifications, each naming the TriggerDirect that fired and the
 * Transform involved.
 */
using UnityEngine;

public interface ITriggerListener
{
  //
  // Methods
  //
  void vOnTriggerEnter( TriggerDirect poTrigger, Transform poTransform );
  
  void vOnTriggerStay( TriggerDirect poTrigger, Transform poTransform );
  
  void vOnTriggerExit( TriggerDirect poTrigger, Transform poTransform );
} // ITriggerListener
