/*
 * Small helpers for the playing logic: vector rotation, rectangle overlap, parsing a vector from
 * text, the level score, and search and iteration extensions over utList and List that treat a
 * null list as empty.
 */
using BBGamelib;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace valvidor.piggy.carrot.logic.playing
{
    public static class PUtils
    {
        /// <summary>
        /// Rotates counter-clockwise by the given degrees using the standard 2D rotation matrix;
        /// for example, (1, 0) rotated by 90 gives about (0, 1).
        /// </summary>
        public static Vector2 Rotate(Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }

        public static bool RectIntersect(Rect rectA, Rect rectB)
        {
            return rectA.Overlaps(rectB);
        }

        public static Vector2 Vector2FromString(string s)
        {
            // Drops the first and last characters and parses the rest as two comma-separated
            // floats in invariant culture, so "(1.5,2)" becomes (1.5, 2).
            string[] parts = s.Substring(1, s.Length - 2).Split(new char[] { ',' });
            float x = Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);
            float y = Convert.ToSingle(parts[1], CultureInfo.InvariantCulture);
            return new Vector2(x, y);
        }

        /// <summary>
        /// 计算关卡完成得分
        /// </summary>
        public static int CountScore(int step, int perfectStep)
        {
            // The score falls linearly with the step ratio: 10000 at perfectStep and 5000 at twice
            // perfectStep. An exact 0, reached at three times perfectStep, is raised to 100.
            float k = 1f * step / perfectStep;
            int score = (int)(15000 - k * 5000);
            if (score == 0)
            {
                score = 100;
            }
            return Mathf.RoundToInt(score);
        }

        /// <summary>
        /// Returns the first node value, walking from head, for which func is true; a null list or
        /// no match gives default(T).
        /// </summary>
        public static T Find<T>(this utList<T> list, Func<T, bool> func)
        {
            if(list != null)
            {
                for(utNode<T> v = list.head; v != null; v = v.next)
                {
                    if(func(v.obj))
                    {
                        return v.obj;
                    }
                }
            }
            return default(T);
        }

        public static void Loop<T>(this utList<T> list, Action<T> func)
        {
            if (list != null)
            {
                for (utNode<T> v = list.head; v != null; v = v.next)
                {
                    func(v.obj);
                }
            }
        }

        public static void Loop<T>(this List<T> list, Action<T> func)
        {
            if (list != null)
            {
                foreach (T v in list)
                {
                    func(v);
                }
            }
        }
    }
}
