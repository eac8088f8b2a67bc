// Stand-in for Easy Save 2's ES2Reader: values read back from a save file in the order they were written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2Reader : IDisposable
{
	private BinaryReader mReader;

	private ES2Reader(string path)
	{
		mReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(FullPath(path))));
	}

	public static ES2Reader Create(string path)
	{
		return new ES2Reader(path);
	}

	public T Read<T>()
	{
		return (T)ReadValue(mReader, typeof(T));
	}

	public List<T> ReadList<T>()
	{
		return (List<T>)ReadValue(mReader, typeof(List<T>));
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>()
	{
		return (Dictionary<TKey, TValue>)ReadValue(mReader, typeof(Dictionary<TKey, TValue>));
	}

	public void Dispose()
	{
		mReader.Dispose();
	}

	/// <summary>A relative save path is under Application.persistentDataPath.</summary>
	internal static string FullPath(string path)
	{
		return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
	}

	private static object ReadValue(BinaryReader r, Type type)
	{
		if (type.IsEnum) return Enum.ToObject(type, r.ReadInt64());
		if (type == typeof(int)) return r.ReadInt32();
		if (type == typeof(float)) return r.ReadSingle();
		if (type == typeof(bool)) return r.ReadBoolean();
		if (type == typeof(long)) return r.ReadInt64();
		if (type == typeof(double)) return r.ReadDouble();
		if (type == typeof(string)) return r.ReadBoolean() ? r.ReadString() : null;
		if (type == typeof(Vector3)) return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type itemType = type.GetGenericArguments()[0];
			int count = r.ReadInt32();
			IList list = (IList)Activator.CreateInstance(type);
			for (int i = 0; i < count; i++)
			{
				list.Add(ReadValue(r, itemType));
			}
			return list;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = type.GetGenericArguments();
			int count = r.ReadInt32();
			IDictionary dict = (IDictionary)Activator.CreateInstance(type);
			for (int i = 0; i < count; i++)
			{
				object key = ReadValue(r, args[0]);
				dict[key] = ReadValue(r, args[1]);
			}
			return dict;
		}
		throw new NotSupportedException("ES2Reader cannot read a " + type.FullName);
	}
}
