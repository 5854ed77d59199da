/*
 * Rating dialog. Tapping a star stores the rating and recolors the stars, and any rating below the
 * full star count reveals a comment field. OK either mails that comment or, at full stars, opens
 * the store rating page for this app's identifier, then hides the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RateUsWindow : MonoBehaviour {
    private const string Mailto = "feedback@mail.example";
    private const string Subject = "Rate commentaries";
    public List<Image> stars;
    public Transform commentField;
    public int currentStars = 5;

    public void SetStars(int count) {
        currentStars = count;
        int i = count - 1;
        // Example: with five stars and count 3, stars 0 to 2 turn white and stars 3 and 4 turn
        // black.
        for (int j = 0; j < stars.Count; j++) stars[j].color = (j <= i) ? Color.white : Color.black;
        commentField.gameObject.SetActive(currentStars < stars.Count);
    }

    public void ClickOk() {
        if (currentStars < stars.Count) {
            sendEmail(Mailto, Subject, commentField.GetComponentInChildren<InputField>().text);
        } else {
            string url = "market://details?id=" + Application.identifier;

            AndroidNative.RedirectToAppStoreRatingPage(url);
        }
        gameObject.SetActive(false);
    }

    private void sendEmail(string toEmail, string emailSubject, string emailBody) {
        emailSubject = System.Uri.EscapeDataString(emailSubject);
        emailBody = System.Uri.EscapeDataString(emailBody);
        Application.OpenURL("mailto:" + toEmail + "?subject=" + emailSubject + "&body=" + emailBody);
    }
}
