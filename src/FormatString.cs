using UnityEngine;
using System.Text;

public class FormatString {
	//ASCII值
	private const char comma = ',';				//逗號
	private const char colon = ':';				//冒號
	private const char space = ' ';				//空格

	public FormatString() {
	}

	/// <summary>
	/// One builder is shared by every method below, and each clears it before building.
	/// </summary>
	private static StringBuilder sb = new StringBuilder(20);
	static string tmpString = string.Empty;

	static void Clear() {
		sb.Length = 0;
	}

	/// <summary>
	/// 千分位符號
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="number"></param>
	/// <returns></returns>
	public static string GetFormatNumber<T>(T number) {
		tmpString = number.ToString();
		int tmpLength = tmpString.Length;
		int sign = tmpString[0] == '-' ? 1 : 0;
		// Digits before the first comma: 1234567 has 7 digits, so 1 leads, giving "1,234,567".
		// When the digit count is a multiple of 3, three digits lead; a minus sign goes before them.
		int firstGroupLength = (tmpLength - sign) % 3;
		if(firstGroupLength == 0) {
			firstGroupLength = 3;
		}
		tmpLength--;
		Clear();
		int i = 0, untilComma = firstGroupLength + sign;
		// Stops before the last character, so no comma is written after it.
		for(; i < tmpLength; ++i) {
			sb.Append(tmpString[i]);
			untilComma--;
			if(untilComma == 0) {
				sb.Append(comma);
				untilComma = 3;
			}
		}
		sb.Append(tmpString[tmpLength]);
		return sb.ToString();
	}

	/// <summary>
	/// 時鐘格式(2:00:00)
	/// </summary>
	/// <param name="time">輸入秒數</param>
	/// <param name="isNeedHour">是否需要小時0</param>
	/// <returns></returns>
	public static string GetClockFormatTime(int time, bool isNeedHour = true) {
		int h, m, s;

		// 9045 seconds gives h=2, m=30, s=45, shown as "02:30:45". Without the hour field, minutes
		// still wrap at 60 and hours are dropped.
		int min = time / 60;
		h = min / 60;
		m = min % 60;
		s = time % 60;
		Clear();
		if(isNeedHour) {
			if(h < 10) {
				sb.Append(0);
			}
			sb.Append(h).Append(colon);
		}
		if(m < 10) {
			sb.Append(0);
		}
		sb.Append(m).Append(colon);
		if(s < 10) {
			sb.Append(0);
		}
		sb.Append(s);
		return sb.ToString();
	}

	/// <summary>
	/// 人類格式(2H36M59S)
	/// </summary>
	/// <param name="time"></param>
	/// <returns></returns>
	public static string GetHumanFormatTime(int time) {
		int h, m, s;

		int min = time / 60;
		h = min / 60;
		m = min % 60;
		s = time % 60;
		Clear();
		// 9045 seconds gives "2H 30M ", with the trailing space kept. Seconds appear only when
		// under an hour, and 0 gives an empty string.
		if(h != 0) {
			sb.Append(h).Append('H').Append(space);
		}
		if(m != 0) {
			sb.Append(m).Append('M').Append(space);
		}
		if(h != 0) {
			return sb.ToString();
		}
		if(s != 0) {
			sb.Append(s).Append('S');
		}
		return sb.ToString();
	}


}
