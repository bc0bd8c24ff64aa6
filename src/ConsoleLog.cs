/*
 * Holds one inspector reference to a Text component.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class ConsoleLog : MonoBehaviour {

  public Text text;
  
}
