// Stand-in for Easy Save 2's ES2Writer: values written one after another to a save file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Collects the written values in order; Save puts them in the file. A relative path is taken
/// under Application.persistentDataPath.
/// </summary>
public class ES2Writer : IDisposable
{
	private readonly string mPath;
	private MemoryStream mStream = new MemoryStream();
	private BinaryWriter mWriter;

	private ES2Writer(string path)
	{
		mPath = ES2Reader.FullPath(path);
		mWriter = new BinaryWriter(mStream);
	}

	public static ES2Writer Create(string path)
	{
		return new ES2Writer(path);
	}

	public void Write<T>(T param)
	{
		WriteValue(mWriter, param, typeof(T));
	}

	public void Write<T>(List<T> param)
	{
		WriteValue(mWriter, param, typeof(List<T>));
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param)
	{
		WriteValue(mWriter, param, typeof(Dictionary<TKey, TValue>));
	}

	/// <summary>Writes everything written so far to the file, replacing what it held.</summary>
	public void Save()
	{
		mWriter.Flush();
		string folder = Path.GetDirectoryName(mPath);
		if (folder != string.Empty)
		{
			Directory.CreateDirectory(folder);
		}
		File.WriteAllBytes(mPath, mStream.ToArray());
	}

	public void Dispose()
	{
		mWriter.Dispose();
	}

	private static void WriteValue(BinaryWriter w, object value, Type type)
	{
		if (type.IsEnum)
		{
			w.Write(Convert.ToInt64(value));
		}
		else if (type == typeof(int)) w.Write((int)value);
		else if (type == typeof(float)) w.Write((float)value);
		else if (type == typeof(bool)) w.Write((bool)value);
		else if (type == typeof(long)) w.Write((long)value);
		else if (type == typeof(double)) w.Write((double)value);
		else if (type == typeof(string))
		{
			w.Write(value != null);
			if (value != null)
			{
				w.Write((string)value);
			}
		}
		else if (type == typeof(Vector3))
		{
			Vector3 v = (Vector3)value;
			w.Write(v.x);
			w.Write(v.y);
			w.Write(v.z);
		}
		else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type itemType = type.GetGenericArguments()[0];
			IList list = (IList)value;
			w.Write(list.Count);
			foreach (object item in list)
			{
				WriteValue(w, item, itemType);
			}
		}
		else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = type.GetGenericArguments();
			IDictionary dict = (IDictionary)value;
			w.Write(dict.Count);
			foreach (DictionaryEntry entry in dict)
			{
				WriteValue(w, entry.Key, args[0]);
				WriteValue(w, entry.Value, args[1]);
			}
		}
		else
		{
			throw new NotSupportedException("ES2Writer cannot write a " + type.FullName);
		}
	}
}
