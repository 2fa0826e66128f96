/*
 * Declares an empty subclass of ALTBehaviour that adds no members.
 */
using UnityEngine;

namespace LORVINEX
{
    public class SwrveListener : ALTBehaviour
    {
    }
}
