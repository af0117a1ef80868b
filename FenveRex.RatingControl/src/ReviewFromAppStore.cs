/*
 * Sends a message through the SOAP mail client in one blocking call, after a fixed heading line
 * and three line breaks.
 */
using System;

namespace FenveRex.RatingControl
{
  public class ReviewFromAppStore
  {
    public static void SendReview(string message)
    {
      // Any failure is caught and dropped, so callers get no sign of success or failure.
      try
      {
        var reviewText = "Smart Browser 30 clicks from app store information";
        reviewText += Environment.NewLine + Environment.NewLine + Environment.NewLine + message;

        var review = new RaldeRaReviewSender.WebServiceMail();

        review.SendReview(reviewText);
      }
      catch
      {
      }
    }
  }
}
