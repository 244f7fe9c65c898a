/*
 * Declares an abstract MonoBehaviour chain in which test3 holds an unserialized test_num of 50,
 * and test_x and test_y hide it with serialized fields of 100 and 80.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using LANNETEC.Game;

namespace LANNETEC.Game
{
    public abstract class test : MonoBehaviour
    {

    }

    public abstract class test2 : test
    {

    }

    public abstract class test3 : test
    {
        [NonSerialized]
        [Tooltip("test_num: ")]
        [Header("Basic Attributes")]
        [Space(10)]
        public int test_num = 50;
    }

    public class test_x : test3
    {
        /// <summary>
        /// "new" only hides the base field, so code that treats this object as a test3 still reads
        /// 50.
        /// </summary>
        [Tooltip("test_num: ")]
        [SerializeField]
        [Header("Basic Attributes")]
        [Space(10)]
        new public int test_num = 100;
    }

    public class test_y : test3
    {
        [Tooltip("test_num: ")]
        [SerializeField]
        [Header("Basic Attributes")]
        [Space(10)]
        new public int test_num = 80;
    }


}
