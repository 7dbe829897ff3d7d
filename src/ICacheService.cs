/*
 * Declares the service contract. SessionMode.Required makes clients use a sessionful binding,
 * which fits the per-session instances of CacheService.
 */
using System;
using System.ServiceModel;

namespace MyCacheServiceLib
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ICacheService
    {
        [OperationContract]
        void Add(string Key, Object Value);

        [OperationContract]
        void Insert(string Key, object Value, string DependencyFilePath, string Priority, DateTime AbsoluteExpiration, TimeSpan SlidingExpiration);

        [OperationContract]
        void Remove(string Key);

        [OperationContract]
        object Get(string Key);

        [OperationContract]
        bool Exists(string Key);

        [OperationContract]
        bool SetLock(string Key);

        [OperationContract]
        void ReleaseLock(string Key); 
    }
}
