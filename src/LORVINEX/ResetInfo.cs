/*
 * Pairs a Unity Transform reference with a Vector3 position, copied by value as a struct.
 */
using UnityEngine;

namespace LORVINEX {
    public struct ResetInfo {
        public Transform t;
        public Vector3 position;

        public ResetInfo(Transform _t, Vector3 _position) {
            this.t = _t;
            this.position = _position;
        }
    }
}
