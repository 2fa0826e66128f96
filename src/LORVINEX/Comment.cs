/*
 * Attaches an editable multi-line text note to an object in the Inspector.
 */
using UnityEngine;

namespace LORVINEX
{
    public class Comment : ALTBehaviour
    {
        [TextArea]
        public string text;
    
    }
}
