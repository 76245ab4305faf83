namespace TelroTor {

	using System;

	public static class DxaMath {

		/// <summary>
		/// Calculate K5 or T5 (kidney number or TOBEC number)
		/// </summary>
		/// <param name="sex">sex (1 for male, 0 for female)</param>
		/// <param name="weight">weight in kilograms</param>
		/// <param name="height">height in meters</param>
		/// <param name="age">age in decades</param>
		public static double Calc_K5_T5(double sex, double weight, double height, double age) {
			return (sex * 1) + (weight * 10) + (height * 15) + (.5 * age);
		}

		public static bool CalculateWBResults(double bmc, double lean, double fat, out double siri, out double brozek
			, out double fatpct, out double softfatpct, out double tbmcffm) {

			double ffm = bmc + lean;
			double bodyWT = fat + ffm;
			double softbody = lean + fat;
			// Zero totals, or fat-free mass up to 0.001, set every output to NaN and return false.
			if ((bodyWT == 0.0) || (softbody == 0.0) || (ffm <= 0.001)) {
				siri = Double.NaN;
				brozek = Double.NaN;
				fatpct = Double.NaN;
				softfatpct = Double.NaN;
				tbmcffm = Double.NaN;
				return false;
			}
			fatpct = (fat / bodyWT) * 100.0;
			softfatpct = (fat / softbody) * 100.0;
			tbmcffm = (bmc / ffm) * 100.0;

			double bone_density = 2.98;
			double fat_density = 0.915;
			double soft_density = 1.072;

			// Sum of the component volumes, each mass divided by its density.
			double density = bmc / bone_density + fat / fat_density + lean / soft_density;
			if (density == 0.0) {
				siri = Double.NaN;
				brozek = Double.NaN;
				return false;
			}
			// Mass over volume: 67500 over about 64674 gives about 1.0437.
			density = bodyWT / density;

			// Percent fat from body density; 1.0437 gives about 24.3 (Siri) and 23.7 (Brozek).
			siri = 495.0 / density - 450.0;
			brozek = 457.0 / density - 414.2;
			return true;
		}

		/// <summary>
		/// Calculate the y value for a given X on the line defined by 2 points (x1,y1), (x2,y2)
		/// </summary>
		/// <param name="x1">X value of first point</param>
		/// <param name="y1">Y value of first point</param>
		/// <param name="x2">X value of second point</param>
		/// <param name="y2">Y value of second point</param>
		/// <param name="x_in">X value to be evaluated along the line</param>
		public static double YValueOnLine(double x1, double y1, double x2, double y2, double x_in) {
			// When x1 equals x2 the slope is 0, so the result is y1 for any x.
			double slope = (x2 - x1) == 0.0 ? 0.0 : (y2 - y1) / (x2 - x1);
			double intercept = y1 - (slope * x1);
			// For (0,1) and (2,5): slope 2, intercept 1, so x = 3 gives 7.
			return (slope * x_in) + intercept;
		}

		/// <summary>
		/// Convert grams to pounds
		/// </summary>
		/// <param name="val">Value in grams</param>
		public static float GramsToPounds(float val) {
			// 1000 g gives about 2.205 lb.
			const double lb_per_g = .00220462262;
			return (float)(val * lb_per_g);
		}
	}
}
