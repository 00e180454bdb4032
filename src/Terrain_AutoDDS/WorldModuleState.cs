namespace Terrain_AutoDDS
{
    /// <summary>
    /// Steps of WorldModule's state machine: start-up, then the loop node selection -> tile streaming -> mesh update.
    /// </summary>
    public enum WorldModuleState
    {
        NotInitialized,
        Initializing,
        BaseInitLaunched,
        WaitingForBaseInit,
        BaseInitialized,
        CacheInitLaunched,
        WaitingForCacheInit,
        CacheInitialized,
        GPUBuffertsInitialized,
        JustInitialized,
        NodeListJustComputed,
        ReadyToRequest,
        ThreadsReady,
        ThreadsLaunched,
        WaitingForRequestedData,
        RequestedDataRetrieved,
        TexturesReady,
        GPUBuffertsJustSet,
        MeshDataJustUpdated
    }
}
