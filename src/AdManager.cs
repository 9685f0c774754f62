using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Counts newly reached questions and shows an ad every questionsPerAd of them.
/// </summary>
public class AdManager : Singleton<AdManager>
{
    public int questionsPerAd = 5;

    int counter;

    public void UpdateCounter()
    {
        counter++;

        if (counter >= questionsPerAd)
        {
            counter = 0;
            Advertisement.Show();
        }
    }
}
