// Stand-in for the store's billing service: nothing is ever bought, so every purchase and restore answers "not paid".
using System;

public static class BillingService
{
    public static bool Paid { get; private set; }

    public static void SetPaidForTest(bool paid)
    {
        Paid = paid;
    }

    public static void Purchase(string productId, Action<bool> done)
    {
        done(Paid);
    }

    public static void Restore(Action<bool> done)
    {
        done(Paid);
    }
}
