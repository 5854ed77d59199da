// Stand-in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider, IStoreExtension and IAppleExtensions: the store's
// extensions, of which the stand-in has the restore call.
using System;

namespace UnityEngine.Purchasing
{
    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}
