// Stand-in for the IAPvalidator receipt-validation client (its server is not here): no receipt is approved.
using System;

public class IAPvalidator
{
    static readonly IAPvalidator instance = new IAPvalidator();

    IAPvalidator()
    {
    }

    public static IAPvalidator Instance()
    {
        return instance;
    }

    public void Validate(Data data)
    {
        data.cb(Result.Fail, data.productID);
    }

    public enum Result
    {
        OK,
        Error,
        Fail
    }

    public enum StoreID
    {
        GP
    }

    public class Data
    {
        public string timeUTC;
        public string productID;
        public string token;
        public StoreID storeID;
        public string packageName;
        public string appID;
        public Action<Result, string> cb;
    }
}
