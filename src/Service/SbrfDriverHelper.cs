/*
 * Drives a card payment terminal through an SBRFSRV.Server object. Each operation sets input
 * parameters, runs one numeric operation code through NFun, checks the result code and reads
 * output parameters back by name. One server instance, created in the constructor and dropped in
 * Dispose, holds the parameter state shared by all calls, and Clear resets it between steps. Every
 * public operation first asks GetInitErrors whether the server exists. Payment calls then throw
 * BrarovoException on failure, while slip getters return an empty string.
 */
using System;
using System.Collections.Generic;
using log4net;
using SBRFSRV;
using Brarovo.Front.Localization.Resources;
using Brarovo.Framework.Common;

// ReSharper disable once CheckNamespace
namespace Brarovo.CashServer.PaymentSystem.Sbrf.Service
{
	/// <summary>
	/// All methods share one server field and its parameter state. The class takes no lock around
	/// it, so calls on one instance run unguarded against each other.
	/// </summary>
	public class SbrfDriverHelper : IDisposable
	{
		private static readonly ILog Log = LogFactory.Instance.GetLogger(typeof (SbrfDriverHelper));

		/// <summary>
		/// Each member must have an entry in OperationsDictionary, or the lookup before NFun throws
		/// KeyNotFoundException.
		/// </summary>
		private enum Operations
		{
			Pay,
			TransactionAuthorize,
			TransactionCommit,
			TransactionAbort,
			Return,
			Report,
			Verify,
			ReprintSlip
		}

		/// <summary>
		/// The int values are the codes handed to server.NFun. They are sent as is and not
		/// interpreted anywhere in this class.
		/// </summary>
		private static readonly Dictionary<Operations, int> OperationsDictionary = new Dictionary<Operations, int>
		{
			{Operations.Pay, 4000},
			{Operations.Return, 4003},
			{Operations.TransactionAuthorize, 6003},
			{Operations.TransactionCommit, 6001},
			{Operations.TransactionAbort, 6004},
			{Operations.Report, 7000},
			{Operations.Verify, 6000},
			{Operations.ReprintSlip, 7001}
		};

		/// <summary>
		/// Each member must have an entry in ParamsDictionary, whose strings are the names SParam
		/// and GParamString receive.
		/// </summary>
		private enum Parameters
		{
			Amount,
			Cheque,
			TermNum,
			CardName,
			CardType,
			ClientCard,
			TrxDate,
			TrxTime,
			AuthCode,
			RRN
		}

		/// <summary>
		/// Converts the decimal sum to the scaled amount sent as Amount, so 123.45 becomes
		/// 12345.00. The product stays a decimal, and no rounding is applied here.
		/// </summary>
		private const int currencyRubMultiplier = 100;

		private static readonly Dictionary<Parameters, string> ParamsDictionary = new Dictionary<Parameters, string>
		{
			{Parameters.Amount, "Amount"},
			{Parameters.Cheque, "Cheque"},
			{Parameters.TermNum, "TermNum"},
			{Parameters.ClientCard, "ClientCard"},
			{Parameters.CardName, "CardName"},
			{Parameters.CardType, "CardType"},
			{Parameters.TrxDate, "TrxDate"},
			{Parameters.TrxTime, "TrxTime"},
			{Parameters.AuthCode, "AuthCode"},
			{Parameters.RRN, "RRN"}
		};

		/// <summary>
		/// This maps terminal result codes to localized text. Several codes share one resource, and
		/// 4334 reuses the text for 2000. Codes 5000–5056 and 5100–5108 are matched by range in
		/// GetErrorText and are not listed here.
		/// </summary>
		private static readonly Dictionary<int, string> Errors = new Dictionary<int, string>
		{
			{12, SbrfLocalResources.Err_Text_12},
			{99, SbrfLocalResources.Err_Text_99},
			{361, SbrfLocalResources.Err_Text_361_362_363_364},
			{362, SbrfLocalResources.Err_Text_361_362_363_364},
			{363, SbrfLocalResources.Err_Text_361_362_363_364},
			{364, SbrfLocalResources.Err_Text_361_362_363_364},
			{403, SbrfLocalResources.Err_Text_403},
			{405, SbrfLocalResources.Err_Text_405},
			{444, SbrfLocalResources.Err_Text_444_507},
			{507, SbrfLocalResources.Err_Text_444_507},
			{518, SbrfLocalResources.Err_Text_518},
			{521, SbrfLocalResources.Err_Text_521},
			{572, SbrfLocalResources.Err_Text_572},
			{574, SbrfLocalResources.Err_Text_574_579},
			{579, SbrfLocalResources.Err_Text_574_579},
			{584, SbrfLocalResources.Err_Text_584_585},
			{585, SbrfLocalResources.Err_Text_584_585},
			{705, SbrfLocalResources.Err_Text_705_706_707},
			{706, SbrfLocalResources.Err_Text_705_706_707},
			{707, SbrfLocalResources.Err_Text_705_706_707},
			{708, SbrfLocalResources.Err_Text_708_709},
			{709, SbrfLocalResources.Err_Text_708_709},
			{2000, SbrfLocalResources.Err_Text_2000},
			{2002, SbrfLocalResources.Err_Text_2002},
			{2004, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2005, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2006, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2007, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2405, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2406, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{2407, SbrfLocalResources.Err_Text_2004_2005_2006_2007_2405_2406_2407},
			{3001, SbrfLocalResources.Err_Text_3001},
			{3002, SbrfLocalResources.Err_Text_3002},
			{3019, SbrfLocalResources.Err_Text_3019_3020_3021},
			{3020, SbrfLocalResources.Err_Text_3019_3020_3021},
			{3021, SbrfLocalResources.Err_Text_3019_3020_3021},
			{4100, SbrfLocalResources.Err_Text_4100_4119},
			{4119, SbrfLocalResources.Err_Text_4100_4119},
			{4101, SbrfLocalResources.Err_Text_4101_4102},
			{4102, SbrfLocalResources.Err_Text_4101_4102},
			{4103, SbrfLocalResources.Err_Text_4103_4104},
			{4104, SbrfLocalResources.Err_Text_4103_4104},
			{4108, SbrfLocalResources.Err_Text_4108},
			{4110, SbrfLocalResources.Err_Text_4110_4111_4112},
			{4111, SbrfLocalResources.Err_Text_4110_4111_4112},
			{4112, SbrfLocalResources.Err_Text_4110_4111_4112},
			{4113, SbrfLocalResources.Err_Text_4113_4114},
			{4114, SbrfLocalResources.Err_Text_4113_4114},
			{4115, SbrfLocalResources.Err_Text_4115},
			{4116, SbrfLocalResources.Err_Text_4116},
			{4117, SbrfLocalResources.Err_Text_4117},
			{4120, SbrfLocalResources.Err_Text_4120},
			{4125, SbrfLocalResources.Err_Text_4125},
			{4128, SbrfLocalResources.Err_Text_4128},
			{4130, SbrfLocalResources.Err_Text_4130},
			{4131, SbrfLocalResources.Err_Text_4131},
			{4132, SbrfLocalResources.Err_Text_4132},
			{4134, SbrfLocalResources.Err_Text_4134},
			{4300, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4301, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4302, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4303, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4305, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4306, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4308, SbrfLocalResources.Err_Text_4300_4301_4302_4303_4305_4306_4308},
			{4334, SbrfLocalResources.Err_Text_2000},
			{4401, SbrfLocalResources.Err_Text_4401},
			{4404, SbrfLocalResources.Err_Text_4404_4407},
			{4407, SbrfLocalResources.Err_Text_4404_4407},
			{4419, SbrfLocalResources.Err_Text_4419},
			{4441, SbrfLocalResources.Err_Text_4441_4443},
			{4443, SbrfLocalResources.Err_Text_4441_4443},
			{4451, SbrfLocalResources.Err_Text_4451},
			{4454, SbrfLocalResources.Err_Text_4454},
			{4455, SbrfLocalResources.Err_Text_4455},
			{4457, SbrfLocalResources.Err_Text_4457},
			{4458, SbrfLocalResources.Err_Text_4458},
			{4468, SbrfLocalResources.Err_Text_4468},
			{4475, SbrfLocalResources.Err_Text_4475},
			{4496, SbrfLocalResources.Err_Text_4496},
			{4497, SbrfLocalResources.Err_Text_4497},
			{4498, SbrfLocalResources.Err_Text_4498},
			{5109, SbrfLocalResources.Err_Text_5109},
			{5110, SbrfLocalResources.Err_Text_5110},
			{5111, SbrfLocalResources.Err_Text_5111},
			{5116, SbrfLocalResources.Err_Text_5116_5120},
			{5120, SbrfLocalResources.Err_Text_5116_5120},
			{5133, SbrfLocalResources.Err_Text_5133}
		};

		/// <summary>
		/// Null when construction failed or after Dispose. GetInitErrors reports that state, and
		/// every operation checks it before touching the server.
		/// </summary>
		private Server server;

		public SbrfDriverHelper()
		{
			try
			{
				server = new Server();
			}
			catch (Exception e)
			{
				// The failure is logged and swallowed, so the helper still constructs. Callers
				// learn of it only later: through GetInitErrors, a BrarovoException from payment
				// calls, or empty slips.
				Log.Error("Can't create SBRFSRV.Server class instance.", e);
			}
		}

		/// <summary>
		/// The three slip getters differ only in the operation code they pass to GetCheque.
		/// </summary>
		public string GetReportCheque()
		{
			return GetCheque(Operations.Report);
		}

		public string GetVerifyCheque()
		{
			return GetCheque(Operations.Verify);
		}

		public string GetSlipToReprint()
		{
			return GetCheque(Operations.ReprintSlip);
		}

		private string GetCheque(Operations chequeOperation)
		{
			// Without a server this returns an empty string rather than throwing, unlike Pay and
			// Storno.
			if (!GetInitErrors().IsNullOrEmpty())
				return string.Empty;

			var result = server.NFun(OperationsDictionary[chequeOperation]);
			// A failure is only logged. The caller gets the same empty string as for a missing
			// server, so it cannot tell the two apart, or tell either from an empty slip.
			if (result != 0)
			{
				Log.InfoFormat("Get card info answer: '{0}'. {1}", result, GetErrorText(result));
				return string.Empty;
			}

			// The slip must be read before Clear, the call this class uses to reset parameters.
			// Swapping these two lines would read after the reset.
			var cheque = server.GParamString(ParamsDictionary[Parameters.Cheque]);
			server.Clear();
			return cheque;
		}

		public void Dispose()
		{
			// A second call finds server null and does nothing. After Dispose, GetInitErrors
			// reports the installation error, so payment calls throw and slip getters return
			// empty.
			if (server != null)
			{
				server.Clear();
				server = null;
			}
		}

		/// <summary>
		/// Pay and then authorize. Either step throws BrarovoException with the localized text for
		/// its code. If the authorize step fails, the transaction fields have already been filled
		/// from the pay step.
		/// </summary>
		public string Pay(decimal sum, SbrfCardTransaction transaction)
		{
			var error = GetInitErrors();
			if (!error.IsNullOrEmpty())
				throw new BrarovoException(error);
			Log.Info("Payment via sbrf server started.");
			// Clears parameters left by earlier calls before Amount is set. Storno, for example,
			// leaves its parameters in place.
			server.Clear();
			server.SParam(ParamsDictionary[Parameters.Amount], sum * currencyRubMultiplier);
			var result = server.NFun(OperationsDictionary[Operations.Pay]);
			ProcessResult(result);
			// Output fields are read only after ProcessResult has passed, so a failed pay step
			// leaves transaction untouched.
			var cheque = server.GParamString(ParamsDictionary[Parameters.Cheque]);
			Log.Info(cheque);
			transaction.TermNum = server.GParamString(ParamsDictionary[Parameters.TermNum]);
			transaction.TrxDate = server.GParamString(ParamsDictionary[Parameters.TrxDate]);
			transaction.RRN = server.GParamString(ParamsDictionary[Parameters.RRN]);
			transaction.CardName = server.GParamString(ParamsDictionary[Parameters.CardName]);
			int cardType;
			// A card type that does not parse as an int, such as an empty string, is stored as
			// null. A value of "2" is stored as 2.
			transaction.CardType = int.TryParse(server.GParamString(ParamsDictionary[Parameters.CardType]), out cardType)
				? cardType
				: (int?)null;

			var cardNumber = server.GParamString(ParamsDictionary[Parameters.ClientCard]);
			// A number already containing an asterisk is stored unchanged. Any other value goes
			// through CardUtils.MaskCardTrack first.
			transaction.ClientCard = cardNumber.Contains("*")
				? cardNumber
				: CardUtils.MaskCardTrack(cardNumber);
			transaction.AuthCode = server.GParamString(ParamsDictionary[Parameters.AuthCode]);

			Log.Info("Payment via sbrf server complete, authorizing operation.");
			// No Clear runs between the pay and authorize steps, so the authorize code is sent
			// without a reset. The slip returned is the one read after the pay step; nothing is
			// read after authorizing.
			result = server.NFun(OperationsDictionary[Operations.TransactionAuthorize]);
			ProcessResult(result);
			Log.Info("Operation authorized.");
			return cheque;
		}

		/// <summary>
		/// Checks only that the server object exists, not that the terminal responds. An empty
		/// string means no error.
		/// </summary>
		public string GetInitErrors()
		{
			if (server == null)
			{
				Log.Warn("No sbrf server.");
				return SbrfLocalResources.SbrfInstallationError;
			}
			return string.Empty;
		}

		public void AbortLastTransaction()
		{
			var error = GetInitErrors();
			if (!error.IsNullOrEmpty())
				throw new BrarovoException(error);
			Log.InfoFormat("Aborting last transaction.");
			// The abort result is logged but never thrown, so this call returns normally even for
			// a nonzero code.
			var result = server.NFun(OperationsDictionary[Operations.TransactionAbort]);
			Log.InfoFormat("Last transaction abort result: '{0}', '{1}'", result, GetErrorText(result));
			server.Clear();
		}

		public void ApproveLastTransaction()
		{
			var error = GetInitErrors();
			if (!error.IsNullOrEmpty())
				throw new BrarovoException(error);
			Log.InfoFormat("Approving last transaction.");
			var result = server.NFun(OperationsDictionary[Operations.TransactionCommit]);
			Log.InfoFormat("Last transaction approve result: '{0}', '{1}'", result, GetErrorText(result));
			// Clear runs before ProcessResult, so the server is reset even when a nonzero commit
			// code throws.
			server.Clear();
			ProcessResult(result);
		}

		public string Storno(decimal sum)
		{
			var error = GetInitErrors();
			if (!error.IsNullOrEmpty())
				throw new BrarovoException(error);
			Log.Info("Storning via sbrf server started.");
			server.Clear();
			// Same Amount scaling as Pay, so 50 becomes 5000.00.
			server.SParam(ParamsDictionary[Parameters.Amount], sum * currencyRubMultiplier);
			var result = server.NFun(OperationsDictionary[Operations.Return]);
			ProcessResult(result);
			// The slip is returned without a following Clear. These parameters stay on the server
			// until the next call that clears them.
			return server.GParamString(ParamsDictionary[Parameters.Cheque]);
		}

		/// <summary>
		/// Zero means success. Any other code is logged and thrown as BrarovoException carrying
		/// the localized text.
		/// </summary>
		private void ProcessResult(int result)
		{
			if (result == 0)
				return;
			var operationResult = GetErrorText(result);
			Log.InfoFormat("Get card info answer: '{0}'. {1}", result, operationResult);
			throw new BrarovoException(operationResult);
		}

		private string GetErrorText(int errorCode)
		{
			// Zero maps to an empty string, which the log lines in AbortLastTransaction and
			// ApproveLastTransaction then print for a success.
			if (errorCode == 0)
				return string.Empty;
			// The two ranges are checked before the table and are inclusive, so 5000 and 5056 both
			// match. Code 5057 does not match, and with no table entry it ends up as UnkhownError.
			if (errorCode >= 5000 && errorCode <= 5056)
				return SbrfLocalResources.Err_Text_5000_5056;
			if (errorCode >= 5100 && errorCode <= 5108)
				return SbrfLocalResources.Err_Text_5100_5108;
			// Any other code is looked up in Errors, with UnkhownError as the fallback for codes
			// the table lacks, such as 4105.
			return Errors.GetOrDefault(errorCode, SbrfLocalResources.UnkhownError);
		}
	}
}
