using System;

namespace iAnywhere.UltraLite
{
  /// <summary>
  /// Progress information reported during a schema upgrade.
  /// </summary>
  public class SchemaUpgradeData
  {
    private SchemaUpgradeState  state;
    private long                progressCounter;
    private long                finalProgressCount;
    private long                upgradeOperations;

    /// <summary>
    /// Current state of schema upgrade process.
    /// </summary>
    public SchemaUpgradeState State
    {
      get { return state; }
    }

    /// <summary>
    /// Current value of progress counter.
    /// </summary>
    public long ProgressCounter
    {
      get { return progressCounter; }
    }
    
    /// <summary>
    /// The final value of the progress counter.
    /// </summary>
    public long FinalProgressCount
    {
      get { return finalProgressCount; }
    }

    /// <summary>
    /// The number of operations requiring 100% of the progress counter.
    /// </summary>
    public long UpgradeOperations
    {
      get { return upgradeOperations; }
    }

    /// <summary>
    /// Instances are built only inside the library and are read-only to callers.
    /// </summary>
    internal SchemaUpgradeData(SchemaUpgradeState upgrade_state, long progress_counter, long final_progress_count, long upgrade_operations)
    {
      state = upgrade_state;
      progressCounter = progress_counter;
      finalProgressCount = final_progress_count;
      upgradeOperations = upgrade_operations;
    }
  }
}
