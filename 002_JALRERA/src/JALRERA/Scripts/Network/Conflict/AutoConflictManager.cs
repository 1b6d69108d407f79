/*
 * Chooses the winner between two conflicting records by their ConflictCompare value, but requires
 * that winner to also have the higher ConflictPriority. ComparePriority alone picks the higher
 * priority. Compare calls it first, so equal priorities always throw
 * ConflictPriorityEqualExtention before any values are compared.
 */
using System;

namespace JALRERA.Scripts.Network.Conflict
{
    public static class AutoConflictManager<T> where T : class, IAutoConflicter
    {
        public class ConflictPriorityEqualExtention : Exception
        {
        }

        public class ConflictPriorityExtention : Exception
        {
        }

        /// <summary>
        /// 값이 더 큰것을 반환 하고 우선순위가 낮은 값이 반환되는 경우 Exception 발생
        /// </summary>
        /// <param name="conflicter1"></param>
        /// <param name="conflicter2"></param>
        /// <returns></returns>
        public static T Compare(T conflicter1, T conflicter2)
        {
            if (conflicter1.ConflictPriority == conflicter2.ConflictPriority)
                throw new ConflictPriorityEqualExtention();

            T priorityConflicter = ComparePriority(conflicter1, conflicter2);
            
            // Equal compare values mean there is no winner: null is returned, and the priority
            // match is not checked.
            if (conflicter1.ConflictCompare == conflicter2.ConflictCompare)
                return null;
            
            T conflicter = conflicter1.ConflictCompare < conflicter2.ConflictCompare ? conflicter2 : conflicter1;

            // Priorities 1 and 2 with values 5 and 3: the value picks the first record and the
            // priority picks the second, so ConflictPriorityExtention is thrown.
            if(priorityConflicter != conflicter)
                throw new ConflictPriorityExtention();

            return conflicter;
        }
        
        /// <summary>
        /// 우선순위가 높은 개체 반환
        /// </summary>
        /// <param name="conflicter1"></param>
        /// <param name="conflicter2"></param>
        /// <exception cref="ConflictPriorityEqualExtention"></exception>
        /// <returns></returns>
        public static T ComparePriority(T conflicter1, T conflicter2)
        {
            if (conflicter1.ConflictPriority == conflicter2.ConflictPriority)
                throw new ConflictPriorityEqualExtention();

            // The larger ConflictPriority wins; for example, 3 beats 1 whichever argument it is
            // passed in.
            return conflicter1.ConflictPriority < conflicter2.ConflictPriority ? conflicter2 : conflicter1;
        }
    }
}
