namespace TriLibCore.General
{
    /// <summary>
    /// The mouth shapes a lip-sync mapper maps to blend shapes.
    /// </summary>
    public enum LipSyncViseme
    {
        PP,
        FF,
        TH,
        DD,
        kk,
        CH,
        SS,
        nn,
        RR,
        aa,
        E,
        ih,
        oh,
        ou
    }
}
