/// <summary>
/// Stateless static helpers: an in-place descending bubble sort, a binary search, random sampling
/// and percentage-weighted picks, and small math for powers of two, quadratic Bézier points,
/// absolute values and angle wrapping; GetShuffle uses Swap for its exchanges.
/// </summary>
public class Algorithm {
	public Algorithm() {
	}
	#region Sort
	public static T[] BubbleSort<T>(T[] array) {// Bubble sort  
		int arrayLength = array.Length - 1;//冒泡排序法  
		T temp;
		for(int i = 0; i < arrayLength; i++) {
			for(int j = arrayLength; j > i; j--) {
				// Swaps when the left item is smaller, so larger values move left and the result
				// is descending.
				if((array[j - 1] as System.IComparable).CompareTo(array[j]) < 0) {
					temp = array[j - 1];
					array[j - 1] = array[j];
					array[j] = temp;
				}
			}
		}
		return array;
	}
	#endregion

	#region BinarySearch
	public static int BinarySearch(int[] arr, int len, int key) {
		int low = 0; // 数列的头
		int high = len - 1; // 数列的尾

		while(low <= high) {
			int mid = (low + high) / 2;
			if(key == arr[mid]) {
				return mid;
			} else if(key > arr[mid]) {
				low = mid + 1;
			} else {
				high = mid - 1;
			}
		}
		// Needs arr sorted ascending; with no match, low is the insertion point, e.g. {1,3,5} and
		// key 4 end with low 2.
		return low;
	}
	#endregion

	#region 交換
	public static void Swap<T>(ref T a, ref T b) {
		T temp = a;
		a = b;
		b = temp;
	}
	#endregion

	/// <summary>
	/// 漏掉的数字:輸入m用来控制产生m个随机数,n用来控制产生m个数的范围//
	/// </summary>
	/// <param name="m">產生數量</param>
	/// <param name="n">數列範圍</param>
	/// <returns></returns>
	public static int[] GetShuffle(int m, int n) {
		int[] arr = new int[n];
		for(int i = 0; i < n; i++) {
			arr[i] = i;
		}
		System.Random rd = new System.Random();
		int p;
		// Partial Fisher–Yates: slot i takes a pick from slots i..n-1, so the first m slots hold m
		// distinct values below n.
		for(int i = 0; i < m; i++) {
			p = rd.Next(i, n);
			Swap(ref arr[i], ref arr[p]);
		}
		if(m == n) {
			return arr;
		}
		int[] shuffled_arr = new int[m];
		for(int i = 0; i < m; i++) {
			shuffled_arr[i] = arr[i];
		}
		return shuffled_arr;
	}
	/// <summary>
	/// 指定輸出數量,當作n的值,等同於洗牌
	/// </summary>
	/// <param name="m"></param>
	/// <returns></returns>
	public static int[] GetShuffle(int m) {
		return GetShuffle(m, m);
	}
	/// <summary>
	/// 數值機率
	/// </summary>
	/// <param name="arr"></param>
	/// <param name="probability"></param>
	/// <returns></returns>
	public static int GetRandom(int[] arr, int[] probability) {
		if(arr.Length != probability.Length) {
			return int.MinValue;
		}
		System.Random rd = new System.Random();
		// Rolls 0..99 against running totals: weights {20,30,50} and roll 35 give arr[1]; totals
		// under 100 can return int.MinValue.
		int rd_number = rd.Next(100);
		int p = 0;
		for(int i = 0; i < arr.Length; i++) {
			p += probability[i];
			if(rd_number < p) {
				return arr[i];
			}
		}
		return int.MinValue;
	}
	/// <summary>
	/// 指定機率,輸出數量=機率陣列長度,回傳被選中的陣列長度
	/// </summary>
	/// <param name="probability"></param>
	/// <returns></returns>
	public static int GetRandom(int[] probability) {
		System.Random rd = new System.Random();
		int rd_number = rd.Next(100);
		int p = 0;
		for(int i = 0; i < probability.Length; i++) {
			p += probability[i];
			if(rd_number < p) {
				return i;
			}
		}
		return int.MinValue;
	}

	public static bool IsPowerOf2(int i) {
		if(i == 0) {
			return true;
		}
		// Clearing the lowest set bit leaves zero only when one bit was set, e.g. 8 & 7 = 0.
		return (i & (i - 1)) == 0;
	}



	public static UnityEngine.Vector3 GetBezier(UnityEngine.Vector3 start, UnityEngine.Vector3 mid, UnityEngine.Vector3 end, float perc) {
		// perc 0 gives start, 1 gives end.
		return UnityEngine.Vector3.Lerp(UnityEngine.Vector3.Lerp(start, mid, perc), UnityEngine.Vector3.Lerp(mid, end, perc), perc);
	}

	#region Abs
	public static int Abs(int x) {
		return x > 0 ? x : -x;
	}
	public static float Abs(float x) {
		return x > 0f ? x : -x;
	}
	#endregion Abs

	#region ClampAngle
	/// <summary>
	/// Shifts target by 360 degrees when it is over 180 from current: current 10, target 350 gives
	/// -10.
	/// </summary>
	public static float ClampAngle(float curAngle, float targetAngle) {
		float delta = targetAngle - curAngle;

		if(delta > 180f) {
			targetAngle -= 360f;
		}
		if(delta < -180f) {
			targetAngle += 360f;
		}
		return targetAngle;
	}
	#endregion ClampAngle




}
