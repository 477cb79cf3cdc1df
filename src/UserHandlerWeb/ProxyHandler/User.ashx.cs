/*
 * Handles HTTP requests by dispatching on the "action" value to twelve endpoints: registration,
 * top-ups and their cancellation, gifting between users, record listings, a system notice and a
 * prize wheel. Six endpoints (Recharge, GetChargeList, GetUserExchangeInfo, Gifting,
 * GetGiftingList and RechargeCancel) collect every validation error into one message string. They
 * also all require WebAppCommon.IsSafeConnected to accept the uid, client IP and token. If the
 * message is non-empty, they write a JSON error and return before calling the business layer.
 * Replies are JSON, either concatenated by hand or built from a JsonResult and serialized with
 * LitJson.
 */
using log4net;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using ObteVel.BLL;
using LitJson;
using ObteVel.Common;
using ObteVel.Common.DEncrypt;
using System.Web;
using System.Collections.Generic;
using ObteVel.Model;
using UserHandlerWeb.App_Class;

namespace UserHandlerWeb.ProxyHandler
{
	public class User : IHttpHandler
	{
		private static ILog logger = LogManager.GetLogger("Web");
		/// <summary>
		/// Shared by the notice and prize-wheel endpoints. IsReusable returns false, so ASP.NET
		/// creates a new handler, and with it a new instance of this, for each request.
		/// </summary>
		private QPOtherBaseBll _qpOtherBaseBll = new QPOtherBaseBll();
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}

		public void ProcessRequest(HttpContext context)
		{
			var action = context.Request["action"];
			var web = context.Request["Web"];
			// A missing, blank or "1" Web value counts as a web caller. Recharge uses this flag to
			// decide whether to hash the supplied password itself before comparing it.
			var isWeb = web == "1" || string.IsNullOrWhiteSpace(web);

			// RechargeCancel and CancelRecharge map to the same method. An unknown or missing
			// action writes nothing, so the response body is empty.
			switch (action)
			{
				case "RegUser":
					RegUser(context);
					break;
				case "Recharge":
					Recharge(context, isWeb);
					break;
				case "GetChargeList":
					GetChargeList(context);
					break;
				case "GetSysNotice":
					GetSysNotice(context);
					break;
				case "RechargeCancel":
				case "CancelRecharge":
					RechargeCancel(context);
					break;
				case "ResolveUid":
					ResolveUid(context);
					break;
				case "GetUserExchangeInfo":
					GetUserExchangeInfo(context);
					break;
				case "Gifting":
					Gifting(context, isWeb);
					break;
				case "GetGiftingList":
					GetGiftingList(context);
					break;
				case "GetRoulette":
					GetRoulette(context);
					break;
				case "GetLuckDrawNum":
					GetLuckDrawNum(context);
					break;
				case "CalculateLuckDraw":
					CalculateLuckDraw(context);
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Registers an account only when no proxy or member already uses that name. The optional
		/// Code sets the new member's agent: it takes a proxy's ProxyID, or else the belongsAgent
		/// of the member found under that code.
		/// </summary>
		protected void RegUser(HttpContext context)
		{
			var account = context.Request["Account"];
			// The password is trimmed and hashed at once, so only the hash reaches
			// AddMemberToGameUser.
			var pwd = TextEncrypt.MD5EncryptPassword(context.Request["pwd"].Trim());
			var code = string.IsNullOrEmpty(context.Request["Code"]) ? string.Empty : context.Request["Code"].Trim();
			var nickname = context.Request["Nickname"];
			var email = context.Request["Email"];
			var errorNum = context.Request["ErrorNum"];
			logger.Debug(string.Format("用户注册请求account={0},code={1}", account, code));
			var ip = GameRequest.GetUserIP();
			ObteVel.BLL.Members bllMembers = new ObteVel.BLL.Members();
			ObteVel.BLL.ProxyInfo proxyInfoBll = new ObteVel.BLL.ProxyInfo();

			// result stays 0 when the account already exists, and the switch below reports 0 as
			// already registered.
			var result = 0;
			string msg = "";

			if (proxyInfoBll.GetModel(account) == null && !bllMembers.Exists(account))
			{
				try
				{
					var belongsAgent = 0;
					if (!string.IsNullOrEmpty(code))
					{
						var tmpProxy = proxyInfoBll.GetModel(code);
						if (tmpProxy != null)
						{
							belongsAgent = tmpProxy.ProxyID;
						}
						else
						{
							var tmpMember = bllMembers.GetModel(code);
							if (tmpMember != null)
							{
								belongsAgent = tmpMember.belongsAgent;
							}
							else
							{
								// -1 marks an invitation code that matches neither a proxy nor a
								// member, and it stops the insert below from running.
								result = -1;
							}
						}
					}

					if (result != -1)
					{
						// The return value becomes the response Code. 1 asks the user to complete
						// their details; 0 reads as already registered; any value other than 0, 1,
						// 2 or -1 reads as a failure.
						result = bllMembers.AddMemberToGameUser(account, pwd, code, nickname, email, errorNum == "1" ? 1 : 0, belongsAgent, ip, string.Empty, "", GameRequest.GetNetworkMAC());
					}
				}
				catch (Exception ex)
				{
					msg = "获取推广人信息出错," + ex.Message;
					// Code 2 keeps this exception-based message, because the switch case for 0x02
					// leaves msg unchanged.
					result = 0x02;
				}
			}

			switch (result)
			{
				case 0x01:
					msg = "请继续完善信息";
					break;
				case 0x02:
					break;
				case 0x00:
					msg = "该账号已注册";
					break;
				case -1:
					msg = "该邀请码不存在";
					break;
				default:
					msg = "账号注册失败";
					break;

			}

			logger.Debug(string.Format("【{0}】用户正在注册，结果【{1}】", account, msg));
			// RegUser and ResolveUid URL-encode Msg; the other endpoints write Msg into the JSON
			// string as it is.
			context.Response.Write("{\"Code\":" + result + ",\"Msg\":\"" + HttpUtility.UrlEncode(msg) + "\"}");
		}

		#region 充值

		/// <summary>
		/// 充值
		/// </summary>
		/// <param name="context"></param>
		protected void Recharge(HttpContext context, bool isWeb = true)
		{
			// code stays 0 unless a check sets it, so a plain validation failure replies with Code
			// 0 and a non-empty Msg.
			var code = 0;
			var msg = "";
			var bllPayOrder = new ObteVel.BLL.PayOrder();
			var uid = context.Request["uid"];
			var amount = context.Request["amount"];
			var remark = context.Request["remark"];
			var payType = context.Request["payType"];
			var pwd = context.Request["pwd"];
			var ip = GameRequest.GetUserIP();
			var token = context.Request["token"];

			logger.Debug(string.Format("充值请求参数uid={0},amount={1},payType={2},token={3},isWeb={4},ip={5}", uid, amount, payType, token, isWeb, ip));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "id不能为空;";
			}
			if (!PageValidate.IsNumber(amount))
			{
				msg += "充值充值不能为空，并且为数字;";
			}
			// A later check can overwrite this -5 with -5 or -6. Messages are appended, so one
			// reply lists every failed check.
			if (remark != null && remark.Length > 50)
			{
				code = -5;
				msg += "参数长度不能超过50;";
			}
			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				msg += "非法请求;";
			}

			// For payType "201", a password matching the user's BankPassword is also required. The
			// two values are compared case-insensitively.
			if (payType == "201")
			{
				if (string.IsNullOrEmpty(pwd))
				{
					msg += "密码不能为空;";
				}
				else if (PageValidate.IsNumber(uid))
				{
					var bllmemeber = new ObteVel.BLL.Members();
					var userInfo = bllmemeber.GetGameUserInfo(Convert.ToInt32(uid));

					if (userInfo == null)
					{
						code = -5;
						msg += "用户不存在;";
					}
					else
					{
						if (!isWeb)
						{
							// Passwords from non-web callers are hashed here before the
							// comparison, so a web caller's value is compared exactly as sent.
							pwd = TextEncrypt.MD5EncryptPassword(pwd);
						}

						if (pwd.ToUpper() != userInfo.BankPassword.ToUpper())
						{
							code = -6;
							msg += "密码错误;";
						}
					}
				}
			}

			if (msg.Length > 0)
			{
				logger.Debug(string.Format("请求参数uid={0},amount={1}:msg={2}", uid, amount, msg));
				context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
				return;
			}

			var userId = Convert.ToInt32(uid);
			var orderNo = new ObteVel.Model.PayOrder().GenerateOrderNo();
			var money = Convert.ToInt32(amount);
			// payMethod defaults to 200 when payType is missing or not numeric.
			var payMethod = 200;
			if (!string.IsNullOrEmpty(payType) && PageValidate.IsNumber(payType))
			{
				payMethod = Convert.ToInt32(payType);
			}

			var rateConfig = new ObteVel.BLL.Game().GetCurrencyExchangeRateConfig();
			// score = money × rate. With no rate config the rate is 10000, so amount 5 gives score
			// 50000. money is widened to long first, so the product is computed in 64 bits.
			var rate = rateConfig != null ? rateConfig.StatusValue : 10000;
			var score = Convert.ToInt64(money) * rate;

			// The result of AddPayOrder becomes the response Code. Each negative value shows a
			// generic failure with the code in brackets, and any other nonzero value leaves Msg
			// empty.
			code = bllPayOrder.AddPayOrder(userId, orderNo, 0, money, score, payMethod, remark, null);

			switch (code)
			{
				case -4:
					msg = "充值失败[-4]";
					break;
				case -3:
					msg = "充值失败[-3]";
					break;
				case -2:
					msg = "充值失败[-2]";
					break;
				case -1:
					msg = "充值失败[-1]";
					break;
				case 0:
					// For method 201, once the order is stored, the game server is sent a score
					// change of -score over a socket. The call is signed with the MD5 of the
					// configured prefix followed by the key. The server settings are read from the
					// cached system settings on every such call.
					if (payMethod == 201)
					{
						var dimoBase = new QPOtherBaseBll();
						var serverIp = dimoBase.GetSystemSetValueForCache("SocketServerIp");
						var signKey = dimoBase.GetSystemSetValueForCache("SocketSignKey");
						var serverPort = Convert.ToInt32(dimoBase.GetSystemSetValueForCache("SocketServerPort"));
						var signPrefix = dimoBase.GetSystemSetValueForCache("SocketSignPrefix");
						var sign = TextEncrypt.MD5EncryptPassword(signPrefix + signKey);
						var socketApi = new QPServiceAPI.SocketAPI(serverIp, serverPort);
						socketApi.SocketUserUpDownScore(string.Empty, string.Empty, userId, -score, sign, 2);
					}
					msg = "充值成功";
					break;
			}

			logger.Debug(string.Format("请求参数uid={0},amount={1}:msg={2}", uid, amount, msg));
			context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
		}

		#endregion

		protected void GetChargeList(HttpContext context)
		{
			var code = 0;
			var msg = "";
			var bllPayOrder = new ObteVel.BLL.PayOrder();
			var uid = context.Request["uid"];
			var startTime = context.Request["startTime"];
			var pt = context.Request["pt"];
			var token = context.Request["token"];
			var pageIndex = context.Request["pageindex"];
			var pageSize = context.Request["pagesize"];
			var ip = GameRequest.GetUserIP();

			logger.Debug(string.Format("充值记录请求参数uid={0},startTime={1},pt={2}", uid, startTime, pt));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "id不能为空;";
			}
			if (!PageValidate.IsNumber(pageIndex))
			{
				msg += "pageindex必须为数字;";
			}
			if (!PageValidate.IsNumber(pageSize))
			{
				msg += "pagesize必须为数字;";
			}
			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				code = -5;
				msg += "安全验证失败;";
			}

			if (msg.Length > 0)
			{
				context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
				return;
			}

			int uidValue = Convert.ToInt32(uid);
			var payType = 200;
			int iPageIndex = Convert.ToInt32(pageIndex);
			int iPageSize = Convert.ToInt32(pageSize);
			// Pages are 1-based and the row range is inclusive: pageindex 3 with pagesize 10 gives
			// rows 21 to 30.
			var start = (iPageIndex - 1) * iPageSize + 1;
			var end = (iPageIndex) * iPageSize;
			var status = 99;

			// pt replaces the default pay type 200. The page query and the count query get the
			// same type and status, so AllCount matches the listed rows.
			if (!string.IsNullOrEmpty(pt))
			{
				payType = Convert.ToInt32(pt);
			}

			DateTime? startDate = null;
			// startTime is used only if it parses as a date; otherwise both queries get null.
			if (PageValidate.IsDateTime(startTime))
			{
				startDate = DateTime.Parse(startTime);
			}

			var list = bllPayOrder.GetPayOrders(uidValue, startDate, start, end, 0, payType, status);

			// AllCount is the total number of matching orders across all pages, so the client can
			// page through them.
			var allCount = bllPayOrder.StatisticUserPayOrders(uidValue, startDate, payType, status);

			JsonResult<List<ObteVel.Model.PayOrder>> retOj = new JsonResult<List<ObteVel.Model.PayOrder>>();
			retOj.Code = code;
			retOj.Msg = "";
			retOj.AllCount = allCount;
			retOj.Data = list;

			context.Response.Write(JsonMapper.ToJson(retOj));
		}


		protected void GetSysNotice(HttpContext context)
		{
			var code = -1;
			var notice = "";
			// Returns the description of the first row from GetNewsList as Msg with Code 0. Code
			// stays -1 when no row comes back.
			var newsTable = _qpOtherBaseBll.GetNewsList(1, 1, 2, null);
			logger.Debug(string.Format("公告内容[{0}] ", newsTable.Tables[0].Rows.Count));
			if (newsTable != null && newsTable.Tables[0].Rows.Count > 0)
			{
				code = 0;
				notice = newsTable.Tables[0].Rows[0]["description"].ToString();
			}
			HttpContext.Current.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + notice + "\"}");
		}

		protected void GetUserExchangeInfo(HttpContext context)
		{
			var code = 0;
			var msg = "";
			ObteVel.BLL.Members bllMember = new ObteVel.BLL.Members();
			ObteVel.BLL.PayOrder bllPayOrder = new ObteVel.BLL.PayOrder();
			var uid = context.Request["uid"];
			var token = context.Request["token"];
			var ip = GameRequest.GetUserIP();

			logger.Debug(string.Format("兑换信息请求参数uid={0},token={1}", uid, token));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "uid必须为数字;";
			}
			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				code = -5;
				msg += "安全验证失败;";
			}

			if (msg.Length > 0)
			{
				context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
				return;
			}

			var userIdValue = Convert.ToInt32(uid);
			// Sums PayAmount over this user's pay-type-201 orders with status 0, limited to rows 1
			// to 1000 of that query.
			var payType = 201;
			var startIndex = 1;
			var endIndex = 1000;
			DateTime? startDateTime = null;
			var status = 0;
			long insureScore = 0;
			long exchangePayAmount = 0;

			var orders = bllPayOrder.GetPayOrders(userIdValue, startDateTime, startIndex, endIndex, 0, payType, status);
			if (orders != null)
			{
				exchangePayAmount = orders.Sum(p => p.PayAmount);
			}

			// InsureScore stays 0 when GetGameUserScore returns null.
			var info = bllMember.GetGameUserScore(userIdValue);
			if (info != null)
			{
				insureScore = info.InsureScore;
			}

			// A missing VipLevel setting throws here. The handler does not catch it, so the
			// request ends in an error page, not JSON.
			var statusInfo = new ObteVel.BLL.Game().GetModelByCache("VipLevel");
			if (statusInfo == null)
			{
				throw new Exception("系统配置不存在");
			}
			var vipLevel = statusInfo.StatusValue;

			// VipLevel is written as a JSON string, while ExchangePayAmount and InsureScore are
			// bare numbers.
			context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\",\"ExchangePayAmount\":" + exchangePayAmount + ",\"InsureScore\":" + insureScore + ",\"VipLevel\":\"" + vipLevel + "\"}");
		}

		protected void ResolveUid(HttpContext context)
		{
			var code = 0;
			var msg = "";
			var account = string.Empty;
			var uid = context.Request["uid"];
			ObteVel.BLL.ProxyInfo proxyInfoBll = new ObteVel.BLL.ProxyInfo();
			try
			{
				// uid holds a DES-encrypted proxy id. Any of these throw and are reported as Code
				// -1 with the exception message: a decrypt error, a non-numeric or nonpositive
				// result, or an id with no proxy. An empty uid succeeds with an empty Account.
				if (!string.IsNullOrEmpty(uid))
				{
					var result = DESEncrypt.Decrypt(uid);
					int proxyId;
					int.TryParse(result, out proxyId);
					if (proxyId <= 0)
					{
						throw new Exception("代理ID不正确");
					}
					var tmpProxy = proxyInfoBll.GetModel(proxyId);
					if (tmpProxy == null)
					{
						throw new Exception("代理ID不正确");
					}
					account = tmpProxy.account;
				}
				code = 0;
			}
			catch (Exception ex)
			{
				msg = ex.Message;
				code = -1;
			}
			context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + HttpUtility.UrlEncode(msg) + "\",\"Account\":\"" + account + "\"}");
		}


		protected void Gifting(HttpContext context, bool isWeb = true)
		{
			int code = 0;
			string msg = "";
			var uid = context.Request["uid"];
			var amount = context.Request["amount"];
			string target = context.Request["target"];
			var type = context.Request["type"];
			string pwd = context.Request["pwd"];
			var ip = GameRequest.GetUserIP();
			int targetUserId = 0;
			var token = context.Request["token"];

			logger.Debug(string.Format("请求参数uid={0},amount={1},type={2},token={3}", uid, amount, type, token));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "id不能为空;";
			}
			if (!PageValidate.IsNumber(amount))
			{
				msg += "赠送数量不能为空，并且为数字;";
			}
			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				msg += "安全验证失败;";
			}

			// Unlike Recharge, the password is required and hashed for every caller. The hashed
			// value is then passed on to InsureTransfer.
			if (string.IsNullOrEmpty(pwd))
			{
				msg += "密码不能为空;";
			}
			else if (PageValidate.IsNumber(uid))
			{
				var bllmember = new ObteVel.BLL.Members();
				var userinfo = bllmember.GetGameUserInfo(Convert.ToInt32(uid));
				if (userinfo == null)
				{
					code = -5;
					msg += "用户信息不存在;";
				}
				else
				{
					pwd = TextEncrypt.MD5EncryptPassword(pwd);
					if (pwd.ToUpper() != userinfo.BankPassword.ToUpper())
					{
						code = -6;
						msg += "密码错误;";
					}

					// The target is looked up by the target string as given. Robots and disabled
					// accounts are rejected. This check also runs when the password is wrong, so
					// both messages can appear together, and the later code wins.
					var targetUserInfo = bllmember.GetGameUserInfo(target);
					if (targetUserInfo == null)
					{
						code = -7;
						msg += "目标账号不存在;";
					}
					else if (targetUserInfo.IsRobot != 0 || targetUserInfo.Disabled == 1)
					{
						code = -8;
						msg += "对方不是一个正确账户";
					}
					else
					{
						targetUserId = targetUserInfo.UserID;
					}
				}
			}

			if (msg.Length > 0)
			{
				logger.Debug(string.Format("请求参数uid={0},amount={1}:msg={2}", uid, amount, msg));
				context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
				return;
			}

			// transferType defaults to 4 when type is missing or not numeric.
			var transferType = 4;
			if (!string.IsNullOrEmpty(type) && PageValidate.IsNumber(type))
			{
				transferType = Convert.ToInt32(type);
			}

			var gameInsure = new ObteVel.BLL.Treasure.GameInsure();
			// The MessageID and Content returned by InsureTransfer become the response Code and
			// Msg unchanged.
			var message = gameInsure.InsureTransfer(Convert.ToInt32(uid), pwd, targetUserId, Convert.ToInt32(amount), 10, ip, string.Empty, transferType);

			code = message.MessageID;
			msg = message.Content;

			logger.Debug(string.Format("请求参数uid={0},amount={1}:msg={2}", uid, amount, msg));
			context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
		}


		protected void GetGiftingList(HttpContext context)
		{
			var code = 0;
			var msg = "";
			var gameInsure = new ObteVel.BLL.Treasure.GameInsure();
			var uid = context.Request["uid"];
			var type = context.Request["type"];
			var token = context.Request["token"];
			var pageIndex = context.Request["pageindex"];
			var pageSize = context.Request["pagesize"];
			var ip = GameRequest.GetUserIP();

			logger.Debug(string.Format("赠送记录uid={0},time={1},type={2}", uid, DateTime.Now, type));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "id不能为空;";
			}
			if (!PageValidate.IsNumber(pageIndex))
			{
				msg += "pageindex必须为数字;";
			}
			if (!PageValidate.IsNumber(pageSize))
			{
				msg += "pagesize必须为数字;";
			}
			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				code = -5;
				msg += "安全验证失败;";
			}

			if (msg.Length > 0)
			{
				context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
				return;
			}

			int userId = Convert.ToInt32(uid);

			// transferType defaults to 4 as in Gifting. AllCount is set to 0 here, so the reply
			// carries no total count.
			int transferType = 4;

			if (!string.IsNullOrEmpty(type))
			{
				transferType = int.Parse(type);
			}

			var list = gameInsure.GetInsureTradeRecord(userId, transferType, int.Parse(pageIndex), int.Parse(pageSize));

			JsonResult<List<ObteVel.Model.Treasure.RecordInsure>> jRes = new JsonResult<List<ObteVel.Model.Treasure.RecordInsure>>();

			jRes.Code = code;
			jRes.Msg = "";
			jRes.AllCount = 0;
			jRes.Data = list;

			string json = JsonMapper.ToJson(jRes);

			context.Response.Write(json);
		}

		protected void GetRoulette(HttpContext context)
		{
			var result = _qpOtherBaseBll.GetRouletteList();
			var res = new JsonResult<List<Roulette>>();
			res.Code = 0;
			res.Msg = "";
			res.AllCount = 0;
			// An empty prize table gives Code 1 with the maintenance message and leaves Data
			// unset.
			if (result.Tables[0].Rows.Count <= 0)
			{
				res.Code = 1;
				res.Msg = "奖品维护中";
			}
			else
			{
				var list = new List<Roulette>();
				foreach (DataRow item in result.Tables[0].Rows)
				{
					list.Add(new Roulette()
					{
						PrizeId = Convert.ToInt32(item["prizeId"]),
						PrizeName = item["prize_name"].ToString(),
						Probability = Convert.ToInt32(item["probability"]),
						Sequence = Convert.ToInt32(item["sequence"]),
						Id = Convert.ToInt32(item["id"]),
					});
				}
				res.Data = list;
			}
			
			context.Response.Write(JsonMapper.ToJson(res));
		}

		protected void GetLuckDrawNum(HttpContext context)
		{
			int num = 0, totalNum = 0, probability = 0;
			// Four bytes from the cryptographic RNG are taken modulo 1000, which gives a draw
			// point from 0 to 999.
			var bytes = new byte[4];
			using (var rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(bytes);
			}
			var randDot = (int)(BitConverter.ToUInt32(bytes, 0) % 1000);
			var result = _qpOtherBaseBll.GetRouletteList();
			if (result.Tables[0].Rows.Count > 0)
			{
				foreach (DataRow item in result.Tables[0].Rows)
				{
					// Each row's probability is scaled by 10 onto the 0–999 range and stacked in
					// row order. For example, probabilities 30 then 50 cover 0–299 and 300–799, so
					// a draw of 450 selects the second row's sequence. A draw past the stacked
					// total, or an empty table, writes 0.
					probability = Convert.ToInt32(item["probability"]) * 10;
					if (randDot < totalNum + probability)
					{
						num = Convert.ToInt32(item["sequence"]);
						break;
					}
					else
					{
						totalNum += probability;
					}
				}
			}
			context.Response.Write(num);
		}

		protected void CalculateLuckDraw(HttpContext context)
		{
			JsonResult<List<Roulette>> json = new JsonResult<List<Roulette>>();
			json.Code = 0;
			json.Msg = "";
			json.AllCount = 0;
			try
			{
				// mem and param are read only from the query string. A missing, non-numeric or
				// nonpositive value gives Code 4 without calling the business layer.
				var mem = context.Request.QueryString["mem"];
				int memId;
				int.TryParse(mem, out memId);
				var param = context.Request.QueryString["param"];
				int paramId;
				int.TryParse(param, out paramId);
				if (memId <= 0 || paramId <= 0)
				{
					json.Code = 4;
				}
				else
				{
					// This endpoint passes Request.UserHostAddress, while the others use
					// GameRequest.GetUserIP.
					var dataSet = _qpOtherBaseBll.CalculateLuckDraw(memId, paramId, context.Request.UserHostAddress);
					if (dataSet.Tables[0].Rows.Count > 0)
					{
						var list = new List<Roulette>();
						foreach (DataRow item in dataSet.Tables[0].Rows)
						{
							list.Add(new Roulette()
							{
								Score = Convert.ToInt64(item["score"]),
								Gold = Convert.ToInt64(item["gold"]),
								PrizeId = Convert.ToInt32(item["prizeId"]),
							});
						}
						// Data stays unset when CalculateLuckDraw returns no rows, and Code
						// remains 0.
						json.Data = list;
					}
				}
				
			}
			catch (Exception ex)
			{
				// Any exception, including a missing column while mapping rows, becomes Code -1
				// with the exception message.
				json.Code = -1;
				json.Msg = ex.Message;
			}
			context.Response.Write(JsonMapper.ToJson(json));
		}

		/// <summary>
		/// 充值取消
		/// </summary>
		/// <param name="context"></param>
		protected void RechargeCancel(HttpContext context)
		{
			var msg = "";
			var uid = context.Request["uid"];
			var bankPwd = context.Request["bankPwd"];
			var webPwd = context.Request["webPwd"];
			var ip = GameRequest.GetUserIP();
			var token = context.Request["token"];
			int code;

			logger.Debug(string.Format("请求参数uid={0},bankPwd={1},webPwd=***", uid, bankPwd));

			if (!PageValidate.IsNumber(uid))
			{
				msg += "id不能为空;";
			}

			if (webPwd != null && webPwd.Length > 50)
			{
				msg += "参数长度不能超过50;";
			}

			if (!WebAppCommon.IsSafeConnected(uid, ip, token))
			{
				msg += "安全验证失败;";
			}

			// bankPwd must be numeric because it is parsed as the order id below.
			if (string.IsNullOrEmpty(bankPwd))
			{
				msg += "银行密码不能为空;";
			}
			else
			{
				if (!PageValidate.IsNumber(bankPwd))
				{
					msg += "银行密码格式不正确;";
				}
			}

			if (msg.Length > 0)
			{
				// Every validation failure here replies with Code -5, whatever checks failed.
				context.Response.Write("{\"Code\":-5,\"Msg\":\"" + msg + "\"}");
				return;
			}

			var userId = Convert.ToInt32(uid);
			var orderId = Convert.ToInt32(bankPwd);
			var bllMember = new ObteVel.BLL.Members();
			// A missing order gives -2 without calling DealWithPayOrder. Otherwise its result
			// becomes the Code, and any value other than -2, -1 or 0 leaves Msg empty.
			if (new ObteVel.BLL.PayOrder().GetModel(orderId) == null)
			{
				code = -2;
			}
			else
			{
				code = bllMember.DealWithPayOrder(userId, orderId, webPwd, ip);
			}

			switch (code)
			{
				case -1:
					msg = "订单取消失败";
					break;
				case 0:
					msg = "订单取消成功";
					break;
				case -2:
					msg = "订单不存在";
					break;
			}

			context.Response.Write("{\"Code\":" + code + ",\"Msg\":\"" + msg + "\"}");
		}
	}
}
