/*
 * Base behaviour for the special-ranking menu screens. It keeps a parameter dictionary given from
 * outside and reads typed values from it. It sends screen changes through Menu.MenuSubRoot, keeps
 * a stack of cached objects that is created on first use, formats server timestamps as month/day
 * and resizes the background on 5x8 screens. Awake caches the transform, so SetBackgroundAspect
 * must run after Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MenuSpecialRanking
{
    public class MenuSpecialRankingBase : MonoBehaviour, IScreenTransition
    {
        public const string GROUP_RANKING_DETAIL = "GroupRankingDetail";
        /// <summary>
        /// Inside this class and its subclasses, the simple name RANKING_TYPE means this string and
        /// hides the enum of the same name that the list items switch on.
        /// </summary>
        protected const string RANKING_TYPE = "RankingType";

        [SerializeField] protected ButtonObject buttonBack;
        protected Transform myTransform;
        protected Stack<object> cachedData;
        protected Dictionary<string, object> parameters = new Dictionary<string, object>();

        void Awake()
        {
            myTransform = transform;
        }

        void Start()
        {
        }

        void Update()
        {
        }

        /// <summary>
        /// The parameters argument shadows the field, so the field is never sent. A null argument
        /// becomes an empty dictionary, so ChangeMenu always receives one.
        /// </summary>
        protected void ChangeScreen(SUB_MENU subMenu, Dictionary<string, object> parameters = null, bool isTopMenu = false)
        {
            if (parameters == null)
                parameters = new Dictionary<string, object>();

            Menu.MenuSubRoot.ChangeMenu((int)subMenu, isTopMenu, MenuBackground.BACKGROUND, parameters);
        }

        public void SetParameters(Dictionary<string, object> parameters)
        {
            if (System.Object.ReferenceEquals(this.parameters, parameters))
                return;            
            
            // The caller's dictionary is kept by reference, not copied. A null argument is kept as
            // well, and GetParameter then returns default.
            this.parameters = parameters;
        }

        public T GetParameter<T>(string key)
        {
            object value = null;
            
            if (parameters != null && parameters.ContainsKey(key))
                value = parameters[key];
            
            // Returns default(T) when the dictionary is null, the key is missing or the stored
            // value is null. Otherwise it casts, and for value types the boxed type must match
            // exactly: an int stored and read as long throws InvalidCastException.
            return (value != null) ? (T)value : default(T);
        }

        protected string UnixTime2MD(long unixTimestamp)
        {
            DateTime dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(unixTimestamp);
            // Month and day are not zero-padded, so month 3 day 5 gives "3/5".
            return string.Format("{0}/{1}", dateTime.Month, dateTime.Day);
        }

        protected void PushChache(object chache)
        {
            if(cachedData == null)
                cachedData = new Stack<object>();

            cachedData.Push(chache);
        }

        protected void PopChache()
        {
            if(cachedData == null)
                cachedData = new Stack<object>();

            // Stack.Pop throws on an empty stack, so each call must follow a matching PushChache;
            // the popped object is discarded.
            cachedData.Pop();
        }

        protected void SetBackgroundAspect()
        {
            if (RootViewController.aspect5x8)
            {
                MenuUtil.WidgetSize(myTransform.gameObject, "bg/bg_img",        RootViewController.fw,  RootViewController.fh);
            }
        }
    }

}
