/*
 * Enumerates the three enemy kinds: woodpecker, sapsucker and pollution.
 */
using System.Collections.Generic;

namespace Tree
{
    namespace List
    {
        namespace Enemy
        {
            enum EnemyClass { woodpecker, sapsucker, pollution };
        }
    }
}
