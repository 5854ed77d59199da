/*
 * Fills a six-row live scoreboard from players sorted by kills, highest first. The local
 * CurrentPlayer's row uses the highlight font. If that player is not in the top five, the sixth
 * row shows them with their real place instead. Array.Sort reorders the caller's array in place.
 */
using System;
using System.Linq;
using UnityEngine;

public class OnLineTable : MonoBehaviour
{
    public TableLine[] Lines;
    const float _lineColor = 0.4f;
    const float _selfColor = 0.6f;
    const int _maxPlayers = 6;
    public Font NormalFont;
    public Font FontForSelf;

    public void UpdateList(BattlePlayer[] views)
    {
        Array.Sort(views, (x, y) =>
        {
            if (x.Kills < y.Kills) return 1;
            else if (x.Kills > y.Kills) return -1;
            return 0;
        });

        // The local player is found by exact runtime type; currPlaceIndex is their zero-based
        // place after sorting.
        var curr = views.FirstOrDefault(v => v.GetType() == typeof(CurrentPlayer));
        var currPlaceIndex = Array.IndexOf(views, curr);
        var isAdded = false;

        for (var i = 0; i < _maxPlayers; i++) //Одна строчка выделяется под игрока юзера
        {
            var index = i + 1;
            var line = Lines[i];
            // Rows past the end of the player list are cleared but keep their row numbers.
            if (views.Length - 1 < i)
            {
                line.ClearInfo(index, _lineColor);
                continue;
            }
            var view = views[i];
            var colorPoint = _lineColor;
            line.SetFont(NormalFont);
            if (view == curr) //В случае, если юзер в топ6, то подсвечиваем его строку
            {
                isAdded = true;
                colorPoint = _selfColor;
                line.SetFont(FontForSelf);
            }
            // If the user is ninth, the sixth row shows the user's data with the number 9.
            if (i == _maxPlayers-1 && !isAdded) //Если юзера еще не было в топ5, запиысваем в последнюю строку
            {
                index = currPlaceIndex+1;
                view = curr;
                line.SetFont(FontForSelf);
            }
            // Team 0 is shown in red and every other team in blue.
            line.UpdateInfo(view, view.TeamId == 0 ? Color.red : Color.blue, index, colorPoint);
        }
    }
}
