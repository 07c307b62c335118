/*
 * Four tree health states, ordered from Dead up to Healthy.
 */
using System.Collections.Generic;

namespace Tree.List.Tree
{
    public enum states { Dead, Dying, Fair, Healthy, };
}
