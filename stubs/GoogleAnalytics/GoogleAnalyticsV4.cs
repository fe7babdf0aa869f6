// Stand-in for the Google Analytics v4 Unity plug-in (not the SDK): the hit builders only hold their
// values, and the tracker (the type of MainSettings.GA) writes each hit to Debug.Log and drops it.
using UnityEngine;

public class EventHitBuilder
{
    string category, action, label;
    long value;

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }

    public override string ToString()
    {
        return "category=" + category + " action=" + action + " label=" + label + " value=" + value;
    }
}

public class TransactionHitBuilder
{
    string transactionId, affiliation;
    double revenue;

    public TransactionHitBuilder SetTransactionID(string transactionID) { transactionId = transactionID; return this; }
    public TransactionHitBuilder SetAffiliation(string affiliation) { this.affiliation = affiliation; return this; }
    public TransactionHitBuilder SetRevenue(double revenue) { this.revenue = revenue; return this; }

    public override string ToString()
    {
        return "id=" + transactionId + " affiliation=" + affiliation + " revenue=" + revenue;
    }
}

/// <summary>
/// Unlike the plug-in's GoogleAnalyticsV4, which is a MonoBehaviour that sends hits to Google
/// Analytics, this is a plain class whose methods only write each hit to Debug.Log.
/// </summary>
public class GoogleAnalyticsV4
{
    public void LogEvent(EventHitBuilder builder) { Debug.Log("GA event: " + builder); }

    public void LogScreen(string title) { Debug.Log("GA screen: " + title); }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Debug.Log("GA timing: " + timingCategory + " " + timingInterval + " ms " + timingName + " " + timingLabel);
    }

    public void LogTransaction(TransactionHitBuilder builder) { Debug.Log("GA transaction: " + builder); }
}
