/*
 * Stores an indexed sequence in chunks of 10000 elements, with a parallel int array per chunk that
 * stamps each written slot with the current generation. A read returns the default value unless
 * the slot's stamp matches the generation. Clear therefore empties everything by bumping the
 * generation, without touching the chunks.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragmentedArray<T> {
	private readonly T[][] internalArrays;
	private const int MAX_ARRAY_LENGTH = 10000;
	private const int TWO_MAX_ARRAY_LENGTH = 20000;
	private int defaultCounter;
	public int Length { get; private set; }
	readonly int[][] isDefault;
	readonly T defaultValue;

	public FragmentedArray(int length) : this(length, default(T)) {

	}

	public FragmentedArray(int length, T defaultValue) {
		this.defaultValue = defaultValue;
		Length = length;
		// For length 25000 this gives two full chunks and a leftover of 5000, which becomes a
		// third chunk of 5000. Length 10000 yields one full chunk plus an empty one.
		int arrays = Mathf.FloorToInt(length / (float)MAX_ARRAY_LENGTH);
		int leftover = length - arrays * MAX_ARRAY_LENGTH;
		arrays++;
		internalArrays = new T[arrays][];
		isDefault = new int[arrays][];
		// Starts at 1 so that the zero-filled stamp arrays read as unset.
		defaultCounter = 1;
		for (int i = 0; i < arrays; i++) {
			if (i != arrays - 1) {
				internalArrays[i] = new T[MAX_ARRAY_LENGTH];
				isDefault[i] = new int[MAX_ARRAY_LENGTH];
			}
			else {
				internalArrays[i] = new T[leftover];
				isDefault[i] = new int[leftover];
			}
		}
	}

	public IEnumerator<T> GetEnumerator() {
		for (int i = 0; i < Length; i++) {
			yield return this[i];
		}
	}

	public void Clear() {
		defaultCounter++;
	}

	public T this[int key] {
		get {
			int internalArrayKey;
			int innerArrayKey;
			GetIndicies(key, out internalArrayKey, out innerArrayKey);
			if (isDefault[internalArrayKey][innerArrayKey] != defaultCounter) {
				return defaultValue;
			}
			return internalArrays[internalArrayKey][innerArrayKey];
		}
		set {
			int internalArrayKey;
			int innerArrayKey;
			GetIndicies(key, out internalArrayKey, out innerArrayKey);
			isDefault[internalArrayKey][innerArrayKey] = defaultCounter;
			internalArrays[internalArrayKey][innerArrayKey] = value;
		}
	}

	private static void GetIndicies(int key, out int internalArrayKey, out int innerArrayKey) {
		if (key < MAX_ARRAY_LENGTH) {
			internalArrayKey = 0;
			innerArrayKey = key;
		}
		else if (key < TWO_MAX_ARRAY_LENGTH) {
			internalArrayKey = 1;
			innerArrayKey = key - MAX_ARRAY_LENGTH;
		}
		else {
			// Key 25000 maps to chunk 2, inner index 5000.
			internalArrayKey = Mathf.FloorToInt(key / (float)MAX_ARRAY_LENGTH);
			innerArrayKey = key - internalArrayKey * MAX_ARRAY_LENGTH;
		}
	}
}
