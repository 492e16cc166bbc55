/*
 * Fluent helpers that apply a step to a value only when a condition holds. They return the step's
 * result, or the unchanged value, so calls can be chained.
 */
using System;

namespace Dorbetor.Prileno.Framework.Xamarin.Extensions
{
    public static class GeneralExtension
    {
        public static T DoIf<T>(this T source, bool ifCondition, Func<T, T> actionToDo)
        {
            return ifCondition ? actionToDo(source) : source;
        }

        public static T DoIf<T>(this T source, bool ifCondition, Action<T> actionToDo)
        {
            if (ifCondition)
            {
                actionToDo(source);
            }

            return source;
        }
    }
}
