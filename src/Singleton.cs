/*
 * Provides one lazily created, shared instance per type T, using double-checked locking so that
 * concurrent first accesses create only one T.
 */
using System;

/// <summary>
/// The new() constraint means each subclass needs a public parameterless constructor, so creating
/// further instances outside Instance is not prevented.
/// </summary>
public class Singleton<T> where T : class, new()
{
    /// <summary>
    /// volatile makes the outer unlocked null check see an instance fully published by another
    /// thread.
    /// </summary>
    private static volatile T instance;
    private static System.Object syncObj = new System.Object();

    protected Singleton()
    {
    }

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                lock (syncObj)
                {
                    // Checked again under the lock because another thread may have created the
                    // instance between the first check and acquiring the lock.
                    if (instance == null)
                        instance = new T();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Reports whether Instance has been created, without creating it.
    /// </summary>
    public static bool ExistInstance()
    {
        return !(instance == null);
    }

}
