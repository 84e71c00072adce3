// Stands in for the score-board server (http://scores.example/scoreboard.php): a small HTTP/1.1 server
// on 127.0.0.1 that the game reaches as an HTTP proxy. POST select=post (mode, id, name, score, robot)
// adds the score to the player's total for the mode and answers the total; select=get (mode, id) lists
// the players of that mode as `rank?id?name?total2?total1?total0?robot&`, best first. Totals live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ScoreBoard
{
	public class ScoreBoardServer
	{
		class Player { public string m_strName, m_strRobot; public readonly int?[] m_rTotals = new int?[3]; }

		readonly Dictionary<string, Player> m_rPlayers = new Dictionary<string, Player>();
		TcpListener m_rListener;

		public int Port { get { return ((IPEndPoint)m_rListener.LocalEndpoint).Port; } }

		/// <summary>Listens on 127.0.0.1 at the port (0: any free one, see Port).</summary>
		public void Start(int iPort)
		{
			m_rListener = new TcpListener(IPAddress.Loopback, iPort);
			m_rListener.Start();
			Task.Run(Accept);
		}

		public void Stop() { m_rListener.Stop(); }

		async Task Accept()
		{
			while (true)
			{
				TcpClient rClient;
				try { rClient = await m_rListener.AcceptTcpClientAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(rClient));
			}
		}

		/// <summary>One request a connection: the request line (absolute URL or plain path), headers, the form.</summary>
		void Serve(TcpClient rClient)
		{
			using (rClient)
			using (NetworkStream rStream = rClient.GetStream())
			{
				StreamReader rReader = new StreamReader(rStream, Encoding.ASCII);
				string[] strRequest = (rReader.ReadLine() ?? string.Empty).Split(' ');
				int iLength = 0;
				for (string strLine = rReader.ReadLine(); !string.IsNullOrEmpty(strLine); strLine = rReader.ReadLine())
					if (strLine.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) iLength = int.Parse(strLine.Substring(15).Trim());
				char[] rBody = new char[iLength];
				for (int i = 0; i < iLength;) { int n = rReader.Read(rBody, i, iLength - i); if (n <= 0) break; i += n; }

				string strPath = strRequest.Length == 3 ? strRequest[1] : string.Empty;
				if (strPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) strPath = new Uri(strPath).AbsolutePath;
				string strStatus = "200 OK", strAnswer;
				if (strRequest[0] != "POST" || strPath != "/scoreboard.php") { strStatus = "404 Not Found"; strAnswer = string.Empty; }
				else if ((strAnswer = Answer(Form(new string(rBody)))) == null) { strStatus = "400 Bad Request"; strAnswer = string.Empty; }

				byte[] rAnswer = Encoding.UTF8.GetBytes(strAnswer);
				byte[] rHead = Encoding.ASCII.GetBytes("HTTP/1.1 " + strStatus + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
					+ rAnswer.Length + "\r\nConnection: close\r\n\r\n");
				rStream.Write(rHead, 0, rHead.Length);
				rStream.Write(rAnswer, 0, rAnswer.Length);
			}
		}

		static Dictionary<string, string> Form(string strBody)
		{
			Dictionary<string, string> r = new Dictionary<string, string>();
			foreach (string strPair in strBody.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = strPair.Split('=', 2);
				r[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
			}
			return r;
		}

		/// <summary>The answer to a form, or null when it is not one the board takes.</summary>
		string Answer(Dictionary<string, string> rForm)
		{
			string strSelect = rForm.GetValueOrDefault("select"), strId = rForm.GetValueOrDefault("id");
			int iMode, iScore;
			if (!int.TryParse(rForm.GetValueOrDefault("mode"), out iMode) || iMode < 0 || iMode > 2 || strId == null) return null;
			lock (m_rPlayers)
			{
				if (strSelect == "get")
				{
					StringBuilder r = new StringBuilder();
					int iRank = 0;
					foreach (KeyValuePair<string, Player> p in m_rPlayers.Where(x => x.Value.m_rTotals[iMode] != null).OrderByDescending(x => x.Value.m_rTotals[iMode]))
					{
						int?[] t = p.Value.m_rTotals;
						r.Append(string.Join("?", ++iRank, p.Key, p.Value.m_strName, t[2] ?? 0, t[1] ?? 0, t[0] ?? 0, p.Value.m_strRobot)).Append('&');
					}
					return r.ToString();
				}
				if (strSelect != "post" || !int.TryParse(rForm.GetValueOrDefault("score"), out iScore)) return null;
				Player rPlayer;
				if (!m_rPlayers.TryGetValue(strId, out rPlayer)) m_rPlayers[strId] = rPlayer = new Player();
				rPlayer.m_strName = rForm.GetValueOrDefault("name", rPlayer.m_strName);
				rPlayer.m_strRobot = rForm.GetValueOrDefault("robot", rPlayer.m_strRobot);
				rPlayer.m_rTotals[iMode] = (rPlayer.m_rTotals[iMode] ?? 0) + iScore;
				return rPlayer.m_rTotals[iMode].ToString();
			}
		}
	}
}
