/*
 * Shows the end-of-battle screen. Show picks the winning team and header text, fills a table of
 * result rows sorted by kills, displays the player's kills and gold reward, preloads a rewarded
 * video and asks the server for rank stats. Watching an ad takes two steps: ClickWatchAds only
 * sets a ready flag, and LateUpdate shows the video on a later frame. A fully watched video sends
 * the reward request to the server and displays double the reward. Click passes the player's
 * choice to the callback given to Show, at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityTools.Localization;

/// <summary>
/// Holds the UI references for one row of the results table.
/// </summary>
public class EndTableLine : MonoBehaviour
{
   public Text Num, Nick, Kills, Reward, Deaths;
   public Image[] Teams;
}

public class EndWindow : MonoBehaviour
{
   public RectTransform Rect;
   public EndTableLine LinePrefab;
   public Transform ListRoot;
   public AdSafeguard adSafeguard;
   public Text CurrKills,CurrReward;
   public GameObject watchAds;
   public GameObject[] WinTeams;
   public Text[] TopHeaders;
   /// <summary>
   /// Static, and cleared after the first Click, so repeated clicks invoke it once.
   /// </summary>
   static UnityAction<bool> _cb;
   public NextRankWindow nextRankWindow;

   private const string adsWatchSafeTimeKey = "adsWatchSafeTime";
   private bool isAdsReady = false;
   private bool isWatchAdsNotAvailable = false;
   private bool isAdsNotLoaded = false;
   private int adsSafeTime = 0;
   private int UserGoldReward;

   static Color _redTeam = new Color(223f, 81f, 74f);
   static Color _blieTeam = new Color(78f, 123f, 215f);

   void LateUpdate()
   {
      if (isAdsReady)
      {
         try
         {
            // The flag is cleared before the video is shown, so each ready signal shows the video
            // once even if ShowVideoAds throws.
            isAdsReady = false;
            AdManager.ShowVideoAds(
                            afterShow: () => //Если полностью посмотрел видео, то выдаем бонус
                            {
                               SWGateway.Main.Send(0, (byte)C.ServerRequest.ReceiveAdsReward, BitConverter.GetBytes(UserGoldReward));
                               adSafeguard.Close();
                               watchAds.SetActive(false);
                               DataManager.User.Money += UserGoldReward;
                               // The local balance gains the base reward, while the label shows
                               // twice that amount; a reward of 50 adds 50 and displays 100.
                               RefreshEarnedCoins(UserGoldReward + UserGoldReward); //*2
                            },
                            afternSkip: () =>
                            {
                               adSafeguard.Close();
                            }
                            );
         }
         catch (System.Exception e)
         {
            Debug.Log("Intersitial exception at: " + e);
         }
      }
   }

   public void Show(BattleResult result, UnityAction<bool> cb)
   {
      _cb = cb;
      string winKey = "$youloss";
      // Team index 0 means a draw, 1 means red has more kills and 2 means blue; WinTeams is
      // indexed by it, so it needs three entries, and a draw keeps the loss text.
      int team = 0;
      if (result.RedTeamKills > result.BlueTeamKills)
      {
         team = 1;
         if (result.MyResult.Team == BattleTeam.Red)
            winKey = "$youwin";
      }
      else if (result.RedTeamKills < result.BlueTeamKills)
      {
         team = 2;
         if (result.MyResult.Team == BattleTeam.Blue)
            winKey = "$youwin";
      }
      WinTeams[team].SetActive(true);
      // The suffixes 0 and 1 select the two header lines of the chosen result text.
      TopHeaders[0].text = LanguageManager.Get(winKey + "0");
      TopHeaders[1].text = LanguageManager.Get(winKey + "1");

      var sortedList = result.List.ToArray();
      // Sorts by Kills descending, then by LastKills ascending; of two players with 5 kills and
      // LastKills 3 and 1, the one with 1 comes first.
      Array.Sort(sortedList, (ResultData x, ResultData y) =>
      {
         if (x.Kills < y.Kills)
            return 1;
         else if (x.Kills > y.Kills)
            return -1;
         if (x.LastKills > y.LastKills)
            return 1;
         else if (x.LastKills < y.LastKills)
            return -1;
         return 0;
      });

      for (var i = 0; i < sortedList.Length; i++)
      {
         var data = sortedList[i];
         // Each row is a copy of the prefab placed under ListRoot, with scale reset after
         // reparenting; the row number is its sorted position plus one.
         var vline = Instantiate(LinePrefab.transform).GetComponent<EndTableLine>();
         vline.transform.SetParent(ListRoot);
         vline.transform.localScale = Vector3.one;
         vline.Num.text = (i + 1).ToString();
         vline.Nick.text = data.Name;
         vline.Kills.text = data.Kills.ToString();
         vline.Deaths.text = data.Deaths.ToString();
         vline.Reward.text = data.GoldReward.ToString();
         // The row's team marker is picked by the numeric value of the team enum.
         vline.Teams[(int)data.Team].gameObject.SetActive(true);
         vline.gameObject.SetActive(true);
      }
      CurrKills.text = result.MyResult.Kills.ToString();
      UserGoldReward = result.MyResult.GoldReward;
      RefreshEarnedCoins(UserGoldReward);
      // The stored safeguard time is passed to adSafeguard.Show when the ad button is clicked.
      adsSafeTime = DataManager.Settings[adsWatchSafeTimeKey];
      try
      {
         // Requests the video early with an empty callback, so it may already be loaded when the
         // button is clicked.
         AdManager.RequestVideoAds(() =>
            {
            }, null);
      }
      catch (System.Exception e)
      {
         Debug.Log("Intersitial exception at: " + e);
      }
      watchAds.SetActive (true);
      gameObject.SetActive(true);

      CheckRank();
   }

   public void RefreshEarnedCoins(int value)
   {
      CurrReward.text = DataManager.NumberFormatter(value);
   }

   public void Click(bool reenter)
   {
      if (_cb != null)
      {
         _cb.Invoke(reenter);
         _cb = null;
      }
   }

    public void ClickWatchAds()
    {
      // If the safeguard's callback runs first, isAdsNotLoaded blocks the ready flag, so a video
      // that loads later is not shown.
      isAdsNotLoaded = false;      
      adSafeguard.Show(adsSafeTime,() =>
      {
         isAdsNotLoaded = true;
      });
      try 
      { 
         if (AdManager.IsVideoLoad)
            {
               if (!isAdsNotLoaded) {isAdsReady = true;}
            }
            else
            {
               AdManager.RequestVideoAds(() =>
            {
               if (!isAdsNotLoaded) {isAdsReady = true;}
            }, null);
            }
      }
      catch (System.Exception e)
      {
         Debug.Log("Intersitial exception at: " + e);
      }
    }

    public void ShowNextRankWindow()
    {
      nextRankWindow.Init(() =>
        {   
            OpenRank();
        });            
    }

    private void CheckRank()
    {
      // The reply refreshes the user's rank data; if the entry for the current rank is false, the
      // next-rank window opens, and its callback goes through OpenRank, which fetches rank info
      // and checks again.
      SWGateway.Main.Send(1, (byte)C.ServerRequest.ReceiveRankStats, bb =>
         {
            DataManager.User.RefreshUserRankStats(bb);
            if (!DataManager.User.Ranks[DataManager.User.CurrentRank])
               {               
                  ShowNextRankWindow();
               }
         });
    }

   public void OpenRank()
   {
      SWGateway.Main.Send(1, (byte)C.ServerRequest.GetRankInfo, bb =>
      {
         DataManager.User.RefreshUserRankStats(bb);
         CheckRank();
      });
   }
      
}
