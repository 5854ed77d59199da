/*
 * Serializable UnityEvent types carrying a ShopCard, for buy and select handlers.
 */
using UnityEngine.Events;

[System.Serializable]
public class CardBuyEvent : UnityEvent<ShopCard>{} 

[System.Serializable]
public class CardSelectEvent : UnityEvent<ShopCard>{} 
