/*
 * A master-data record that returns its own key of type T.
 */
using UnityEngine;

namespace Jalsato.Master {
    public interface IMasterElement<T> {
        T GetKey();
    }
}
