/*
 * Lazily creates one instance per type argument, plain classes through Activator and components on
 * a new GameObject named after the type; each closed generic type has its own static instance and
 * lock.
 */
using System;
using UnityEngine;


public abstract class Singleton<T>
{
	protected static object instance = null;
	protected static readonly object padlock = new object();

	public static T Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = Activator.CreateInstance(typeof(T));
				}
				return (T)instance;
			}
		}
	}
}

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour 
{
	protected static object instance = null;
	protected static readonly object padlock = new object();

	public static T Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = new GameObject(typeof(T).Name).AddComponent(typeof(T));
				}
				return (T)instance;
			}
		}
	}
}
