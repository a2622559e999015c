/*
 * NormInv turns a probability p in (0, 1) into the standard normal value with that cumulative
 * probability, using one rational polynomial for the central band and the Tail polynomial for
 * either end; GetRandom supplies a p strictly inside (0, 1) that NormInv can take.
 */
using System;

/// <summary>
/// 표준 정규분포: 역누적분포함수(NormInv, Acklam의 유리 근사)와 (0, 1) 균등 난수.
/// </summary>
public class NormalDistributionConfidenceCalculator
{
	static readonly double[] a = { -3.969683028665376e+01, 2.209460984245205e+02, -2.759285104469687e+02, 1.383577518672690e+02, -3.066479806614716e+01, 2.506628277459239e+00 };
	static readonly double[] b = { -5.447609879822406e+01, 1.615858368580409e+02, -1.556989798598866e+02, 6.680131188771972e+01, -1.328068155288572e+01 };
	static readonly double[] c = { -7.784894002430293e-03, -3.223964580411365e-01, -2.400758277161838e+00, -2.549732539343734e+00, 4.374664141464968e+00, 2.938163982698783e+00 };
	static readonly double[] d = { 7.784695709041462e-03, 3.224671290700398e-01, 2.445134137142996e+00, 3.754408661907416e+00 };
	/// <summary>
	/// Below P_LOW or above 1 - P_LOW the tail formula is used, and between them the central one.
	/// </summary>
	const double P_LOW = 0.02425;

	/// <summary>
	/// 표준 정규분포에서 누적확률이 p (0 &lt; p &lt; 1)인 값
	/// </summary>
	public static double NormInv(double p)
	{
		if (p < P_LOW)
			return Tail(Math.Sqrt(-2 * Math.Log(p)));
		if (p > 1 - P_LOW)
			return -Tail(Math.Sqrt(-2 * Math.Log(1 - p)));

		// Centering makes p = 0.5 give q = 0 and so exactly 0, and the polynomials run in r = q
		// squared.
		double q = p - 0.5;
		double r = q * q;
		return (((((a[0] * r + a[1]) * r + a[2]) * r + a[3]) * r + a[4]) * r + a[5]) * q
			/ (((((b[0] * r + b[1]) * r + b[2]) * r + b[3]) * r + b[4]) * r + 1);
	}

	static double Tail(double q)
	{
		return (((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5])
			/ ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
	}

	/// <summary>
	/// (0, 1) 사이의 균등 난수 (엔진의 Random을 쓴다)
	/// </summary>
	public static double GetRandom()
	{
		double p;
		do
		{
			p = UnityEngine.Random.Range(0.0f, 1.0f);
		} while (p <= 0 || p >= 1);
		return p;
	}
}
