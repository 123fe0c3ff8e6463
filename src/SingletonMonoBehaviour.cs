/*
 * Gives each subclass type T one shared instance. Instance searches the scene for one when none is
 * set, and Awake either claims the slot or destroys a duplicate component.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> {

    protected static T instance;

    public static T Instance {
        get {
            // 無いなら探す
            if( instance == null ) {
                instance = FindObjectOfType( typeof( T ) ) as T;
            }
            return instance;
        }
    }

    void Awake () {
        CheckInstance();
    }

    protected bool CheckInstance() {
        if ( instance == null ) {
            instance = ( T ) ( object ) this;
            return true;
        } else if ( Instance == this ) {
            return true;
        }
        // This destroys only the duplicate component, not its GameObject.
        Destroy( this );
        return false;
    }
}
