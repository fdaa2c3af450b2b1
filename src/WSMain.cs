/*
 * Wraps a single shared Socket.IO connection and uses it to send events to a server, unwrap the
 * acknowledgement, and estimate the clock offset between client and server. Send is the central
 * path: it adds a millisecond send timestamp to the payload and emits the event. In the ack
 * callback it records the server time minus the send time into a rolling window, then routes the
 * reply to the error or success callback. The Test methods build fixed payloads. TestLogin stores
 * the token that get_all_data and client_op requests carry, so it must succeed before those are
 * sent. Client ops are stamped with local time shifted by the averaged offset, and Start must run
 * before anything touches the connection.
 */
using SocketIO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// The socket is static, so every WSMain shares one connection, while token and listPings belong to
/// each component separately.
/// </summary>
public class WSMain : MonoBehaviour {
    /// <summary>
    /// Stays null until the first Start runs; Send logs and returns while it is null, but Connect
    /// and DisConnect dereference it directly.
    /// </summary>
    private static SocketIOComponent instance;
    /// <summary>
    /// Socket.IO acks arrive as an argument list, and this reduces them to one payload. An array
    /// yields its first element, with an error logged if it holds more than one. An object is
    /// returned unchanged, and anything else is logged and returned as is.
    /// </summary>
    public JSONObject GetAckResult(JSONObject obj) {
        if (obj.IsArray) {
            if (obj.list.Count == 0)
                Debug.LogError("ack array length 0:" + obj);
            if (obj.list.Count > 1)
                Debug.LogError("ack array length > 1:" + obj);
            return obj.list[0];
        } else if (obj.IsObject)
            return obj;
        else {
            Debug.Log("not array or obj:" + obj);
            return obj;
        }
    }
    /// <summary>
    /// Reads a count of milliseconds since the Unix epoch. Appending four zeros multiplies by
    /// 10,000, turning milliseconds into 100-nanosecond ticks. Example: "2500" becomes 25,000,000
    /// ticks, which is 2.5 seconds after the epoch in local time. long.Parse throws on non-numeric
    /// text.
    /// </summary>
    public DateTime FormatServerTime(string strTime) {
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = long.Parse(strTime + "0000");
        TimeSpan toNow = new TimeSpan(lTime);
        return start.Add(toNow);
    }
    /// <summary>
    /// Inverse of FormatServerTime: ticks since the local-time epoch divided by 10,000 give whole
    /// milliseconds, with the remainder truncated. Example: a time 2.5 s after the epoch is
    /// 25,000,000 ticks, giving "2500", which FormatServerTime turns back into the same instant.
    /// </summary>
    public string GetCurrentTimeString(DateTime time) {
        var ztime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
        long ticks = (time.Ticks - ztime.Ticks) / 10000;
        return ticks.ToString();
    }
    public void Send(string ev, Dictionary<string, JSONObject> dict, Action<JSONObject> cbSuccess = null, Action<string, JSONObject> cbError = null) {
        // Taken before the checks and closed over by the ack lambda, so the offset measured later
        // starts from the moment Send was called.
        DateTime sendTime = DateTime.Now;
        if (instance == null) {
            Debug.LogError("ws instance null");
            return;
        }
        if (dict == null) {
            Debug.LogError("input dict null");
            return;
        }
        // If the caller already supplied a "timestamp" key, the call stops with an error log and
        // nothing is emitted.
        if (dict.ContainsKey("timestamp")) {
            Debug.LogError("input dict already has a key timestamp");
            return;
        }
        // Writes into the caller's dictionary, so a reused dictionary keeps this key afterwards.
        // The value is the send time as a millisecond string from GetCurrentTimeString.
        dict["sys_timestamp"] = JSONObject.StringObject(GetCurrentTimeString(sendTime));
        // The lambda runs only when the server acknowledges, and it captures sendTime and both
        // callbacks.
        instance.Emit(ev, new JSONObject(dict), (JSONObject ack) => {
            JSONObject result = GetAckResult(ack);
            // The offset is recorded before the result is checked, so error replies also feed the
            // ping average.
            RecordServerTimeSpanMSec(result, sendTime);
            // The dictionary indexer throws if the reply has no "result" entry, and the call above
            // likewise needs "timestamp".
            string serverResult = result.ToDictionary()["result"];
            // These two results are errors: cbError runs instead of cbSuccess.
            if (serverResult == "wrong_token" || serverResult == "time_offset_too_long") {
                Debug.LogError(result);
                if (cbError != null)
                    cbError(serverResult, ack);
                return;
            }
            if (cbSuccess != null)
                cbSuccess(ack);
        });
    }
    /// <summary>
    /// Stores server time minus local send time in milliseconds, a value that mixes transit delay
    /// with the clock difference between the machines. Example: sent at local 12:00:00.000 with a
    /// server stamp of 12:00:00.250 gives 250. Only the newest ten samples are kept, so the
    /// eleventh insert drops the oldest.
    /// </summary>
    public void RecordServerTimeSpanMSec(JSONObject obj, DateTime sendTime) {
        Dictionary<string, string> dict = obj.ToDictionary();
        string strTime = dict["timestamp"];
        DateTime serverTime = FormatServerTime(strTime);
        int offset = (int)(serverTime - sendTime).TotalMilliseconds;
        listPings.Add(offset);
        if (listPings.Count > 10)
            listPings.RemoveAt(0);
    }
    /// <summary>
    /// Rolling window of at most ten offsets, written by ack callbacks and read by
    /// GetAvePingOffset.
    /// </summary>
    List<int> listPings = new List<int>();
    /// <summary>
    /// Integer mean of the window, truncated toward zero: samples 250 and 251 sum to 501 and give
    /// 250. Returns 0 before any ack has arrived, so the first ops are stamped with plain local
    /// time.
    /// </summary>
    int GetAvePingOffset() {
        int sum = 0;
        int count = 0;
        foreach (var v in listPings) {
            count++;
            sum += v;
        }
        if (count > 0)
            return sum / count;
        return 0;
    }
    /// <summary>
    /// Expects an already unwrapped object holding both "result" and "timestamp"; a missing key
    /// throws from the dictionary indexer.
    /// </summary>
    public void PrintAckResult(JSONObject obj) {
        Debug.Log(obj);
        Dictionary<string, string> dict = obj.ToDictionary();
        string result = dict["result"];
        string timestamp = dict["timestamp"];
        DateTime time = FormatServerTime(timestamp);
        Debug.Log("server_result:" + result + " server_time:" + time.ToString());
    }
    /// <summary>
    /// Any result other than the three listed failure strings is stored as the session token.
    /// Requests to get_all_data and client_op then send that token, and until a login succeeds it
    /// stays the empty string.
    /// </summary>
    public void TestLogin() {
        Send("login", new Dictionary<string, JSONObject>() { { "userid", JSONObject.StringObject("admin") }, { "password", JSONObject.StringObject("admin") } },
        (JSONObject ack) => {
            JSONObject result = GetAckResult(ack);
            PrintAckResult(result);
            Dictionary<string, string> dict = result.ToDictionary();
            string serverResult = dict["result"];
            if (serverResult != "not_exist" && serverResult != "locked" && serverResult != "wrong_password")
                token = serverResult;
        },
        (string err, JSONObject ack) => {
            Debug.LogError("login_err:" + err);
        });
    }
    public void TestRegister() {
        Send("register", new Dictionary<string, JSONObject>() { { "userid", JSONObject.StringObject("admin") }, { "password", JSONObject.StringObject("admin") } },
        (JSONObject ack) => {
            JSONObject result = GetAckResult(ack);
            PrintAckResult(result);
            Dictionary<string, string> dict = result.ToDictionary();
            string serverResult = dict["result"];
            if (serverResult == "register_successed")
                Debug.Log("register_successed");
            else
                Debug.Log("register_fail:" + serverResult);
        },
        (string err, JSONObject ack) => {
            Debug.LogError("register_err:" + err);
        });
    }
    /// <summary>
    /// Needs the token from TestLogin. The result field holds JSON encoded as an escaped string,
    /// and the callback rewrites it into readable JSON for the log without parsing it.
    /// </summary>
    public void TestGetall() {
        Send("get_all_data", new Dictionary<string, JSONObject>() { {"userid",JSONObject.StringObject("admin") }, { "token", JSONObject.StringObject(token) } },
       (JSONObject ack) => {
           JSONObject result = GetAckResult(ack);
           PrintAckResult(result);
           Dictionary<string, string> dict = result.ToDictionary();
           string serverResult = dict["result"];
           // Trace of the replacements: \"{\"a\":\"1\"}\" becomes "{"a":"1"}" once escaped quotes
           // are unescaped. It then becomes {"a":"1"} once the quotes wrapping the braces are
           // dropped.
           serverResult = serverResult.Replace("\\\\\\", "");
           serverResult = serverResult.Replace("\\\"", "\"");
           serverResult = serverResult.Replace("\"{", "{");
           serverResult = serverResult.Replace("}\"", "}");
           serverResult = serverResult.Replace("\"[", "[");
           serverResult = serverResult.Replace("]\"", "]");
           serverResult = serverResult.Replace(": ", ":");

           // Pairs quotes strictly in order: each odd quote opens and the next one closes. The
           // scan therefore relies on no escaped quote surviving the replacements above, and empty
           // pairs ("") are skipped.
           bool start = false;
           int startIndex = -1;
           int endIndex = -1;

           List<string> strs = new List<string>();
           for (int i = 0; i < serverResult.Length; i++) {
               if (serverResult[i] == '\"') {
                   if (start) {
                       endIndex = i;
                       start = false;
                       if ((startIndex + 1) < endIndex) {
                           strs.Add(serverResult.Substring(startIndex + 1, endIndex - startIndex - 1));
                       }
                   } else {
                       startIndex = i;
                       start = true;
                   }
               }
           }
           // Each captured string that converts to a double loses its quotes wherever it appears.
           // Example: in {"a":"1"} the captures are a and 1; a throws and is ignored, while 1
           // converts, giving {"a":1}.
           foreach (var str in strs) {
               try {
                   System.Convert.ToDouble(str.Trim());
                   serverResult = serverResult.Replace("\"" + str + "\"", str.Trim());
               } catch {

               }
           }
           Debug.Log(serverResult);
       },
       null);
    }
    /// <summary>
    /// ops and localTimes are parallel arrays, and a length mismatch logs an error and sends
    /// nothing. Each op becomes an object holding its command and its time in milliseconds. All ops
    /// go into one client_op message with the user id and token, so a batch gets a single ack.
    /// </summary>
    public void TestSendClientOp(string[] ops, DateTime[] localTimes, Action<JSONObject> cbSuccess = null, Action<string, JSONObject> cbError = null) {
        if (ops.Length != localTimes.Length) {
            Debug.LogError("op lt lenth diffrient");
            return;
        }
        JSONObject list = new JSONObject(new JSONObject[] { });
        for (var i = 0; i < ops.Length; i++) {
            JSONObject opObj = new JSONObject(new Dictionary<string, string>() { { "command", ops[i] }, { "timestamp", GetCurrentTimeString(localTimes[i]) } });
            list.Add(opObj);
        }

        Send("client_op", new Dictionary<string, JSONObject>() { { "userid", JSONObject.StringObject("admin") }, { "token", JSONObject.StringObject(token) }, { "list", list } }, cbSuccess, cbError);
    }
    public void TestBuild() {
        // Each single-op test stamps its command with local time shifted by the average offset, so
        // the timestamp tracks the server clock. With an offset of 250, an op issued at
        // 12:00:00.000 carries 12:00:00.250. The reply is only logged.
        TestSendClientOp(
            new string[] { "building_upgrade$weapon" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }

    public void TestBuildSpeedUp() {
        TestSendClientOp(
            new string[] { "building_upgrade_speedup$weapon$2" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestBuildFinish() {
        TestSendClientOp(
            new string[] { "building_upgrade_finish$weapon" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestBuildCancel() {
        TestSendClientOp(
            new string[] { "building_upgrade_cancel$weapon" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }

    /// <summary>
    /// Command strings start with a word followed by '$'-separated arguments; WSMain sends them
    /// verbatim and does no checking of the fields.
    /// </summary>
    public void TestWorklineUpgrade() {
        TestSendClientOp(
            new string[] { "workline_work$weapon$0$upgrade" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestWorklineInvent() {
        TestSendClientOp(
            new string[] { "workline_work$workshop$0$invent$木剑$1" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestWorklineProduce() {
        TestSendClientOp(
            new string[] { "workline_work$weapon$0$produce$木剑$1" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestWorkLineCancel() {
        TestSendClientOp(
             new string[] { "workline_work_cancel$weapon$0" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestWorklineSpeedUp() {
        TestSendClientOp(
            new string[] { "workline_work_speedup$weapon$0$2" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestWorklineFinishInvent() {
        TestSendClientOp(
            new string[] { "workline_work_finish$workshop$0" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }

    /// <summary>
    /// Carries more '$'-separated fields than the workshop variant in TestWorklineFinishInvent;
    /// both are sent unchanged.
    /// </summary>
    public void TestWorklineFinishProcude() {
        TestSendClientOp(
           new string[] { "workline_work_finish$weapon$0$1$0$0$0" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    public void TestIncreaseStageDone() {
        TestSendClientOp(
            new string[] { "increase_stage_done" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }

    public void TestSellEquip() {
        TestSendClientOp(
            new string[] { "sell_equip$木剑$1" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestSellEquipCancel() {
        TestSendClientOp(
            new string[] { "sell_equip_cancel$0" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }

    /// <summary>
    /// No arguments follow the word, so the message holds only the command and its shifted
    /// timestamp.
    /// </summary>
    public void TestTick() {
        TestSendClientOp(
            new string[] { "tick" },
            new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
            (JSONObject ack) => {
                JSONObject result = GetAckResult(ack);
                PrintAckResult(result);
            },
            null
        );
    }
    public void TestUnlockMajor() {
        TestSendClientOp(
           new string[] { "unlock_major$初级战士$0" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }

    public void TestReceiveSalary() {
        TestSendClientOp(
             new string[] { "receive_salary" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    public void TestViewAdvertisement() {
        TestSendClientOp(
             new string[] { "view_advertisement" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }

    public void TestResBuy() {
        TestSendClientOp(
             new string[] { "res_buy$金属" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }

    public void TestBlackmarketBuy() {
        TestSendClientOp(
              new string[] { "blackmarket_buy$1" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }


    /// <summary>
    /// The field after the box name uses '|' between entries and ':' inside each entry, and the
    /// whole text is passed through untouched.
    /// </summary>
    public void TestUseBox() {
        TestSendClientOp(
             new string[] { "use_box$小金币箱$金币:100000|黑市券:1000" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    public void TestUseEquips() {
        TestSendClientOp(
             new string[] { "use_equips$木剑:1" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }

    public void TestSaodangBegin() {
        TestSendClientOp(
            new string[] { "saodang_begin$0$5" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }

    public void TestSaodangFinish() {
        TestSendClientOp(
            new string[] { "saodang_finish$0$胶水:2|按钉:3" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    /// <summary>
    /// Mixes plain '$' fields with '|' and ':' lists in one command string; the error callback is
    /// null, so a wrong_token or time_offset_too_long reply is only logged by Send.
    /// </summary>
    public void TestGenQuest() {
        TestSendClientOp(
            new string[]{ "gen_quest$0$1$木剑:1$胶水:2|按钉:3$任务名称$任务详情" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    public void TestRemoveQuest() {
        TestSendClientOp(
          new string[] { "remove_quest$0" },
          new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
          (JSONObject ack) => {
              JSONObject result = GetAckResult(ack);
              PrintAckResult(result);
          },
          null
      );
    }
    public void TestFinishQuest() {
        TestSendClientOp(
         new string[] { "finish_quest$0" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }
    public void TestRefreshQuest() {
        TestSendClientOp(
         new string[] { "refresh_quest$0$1$木剑:1$胶水:1|按钉:2" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }

    public void TestBeginFormTeam() {
        TestSendClientOp(
         new string[] { "begin_form_team$9999$kaihuang" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }
    public void TestChangeHero() {
        TestSendClientOp(
         new string[] { "change_hero" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }

    public void TestStageBegin() {
        TestSendClientOp(
         new string[] { "stage_begin" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }

    public void TestFloorNext() {
        TestSendClientOp(
         new string[] { "floor_next" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }

    /// <summary>
    /// Holds two list fields where TestStageFail holds one. The ack goes through PrintAckResult, so
    /// a reply lacking result or timestamp throws inside the callback.
    /// </summary>
    public void TestStageSucc() {
        TestSendClientOp(
         new string[] { "stage_succ$胶水:10|按钉:2$木剑:1|木剑:1$0" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }
    public void TestStageFail() {
        TestSendClientOp(
         new string[] { "stage_fail$胶水:1|按钉:2$0" },
         new DateTime[] { DateTime.Now.AddMilliseconds(GetAvePingOffset()) },
         (JSONObject ack) => {
             JSONObject result = GetAckResult(ack);
             PrintAckResult(result);
         },
         null
     );
    }

    /// <summary>
    /// Empty until TestLogin stores a server result, then sent as is by every token-carrying
    /// request.
    /// </summary>
    string token = "";
    /// <summary>
    /// Only the first WSMain to start creates the shared component, and later ones reuse it without
    /// registering more handlers. DontDestroyOnLoad keeps the connection object alive across scene
    /// loads.
    /// </summary>
    private void Start() {
        if (instance == null) {
            var go = new GameObject("SocketIO");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<SocketIOComponent>();
            instance.On("message", actionMessage);
            instance.On("kicked", actionMessage);
        }
    }
    /// <summary>
    /// A field initializer, so it is set when the component is constructed, before Start registers
    /// it; both events only log their payload.
    /// </summary>
    readonly Action<SocketIOEvent> actionMessage = (SocketIOEvent data) => {
        Debug.Log(data);
    };
    void Update() {

    }
    /// <summary>
    /// Uses the static component directly, so Start must have run first; DisConnect below has the
    /// same requirement.
    /// </summary>
    public void Connect() {
        instance.Connect();
    }
    public void DisConnect() {
        instance.Close();
    }
}
