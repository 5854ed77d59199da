/*
 * Writes the gold cost from DataManager settings into its label when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeButton : MonoBehaviour
{
   public Text goldCost;
   public Text moneyValue;

   void Start()
   {
      goldCost.text = DataManager.Settings[DataManager.Key_GoldCost].ToString();
   }   
}
