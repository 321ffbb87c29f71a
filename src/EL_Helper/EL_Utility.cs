/*
 * Declares EL_Utility, a class with no members.
 */
using UnityEngine;

namespace EL_Helper
{
    public class EL_Utility 
    {
    }
}
