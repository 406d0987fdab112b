using System;
using System.IO;
using System.Net.Sockets;

using System.Collections;

using UnityEngine;

public class GlobalTimeServerManager : GenericSingleton<GlobalTimeServerManager>
{
    public Action<bool> IsDone;

    float elapsedTime = 0.0f;

    DateTime currentTime = DateTime.MinValue;
    DateTime tempBaseTime = DateTime.MinValue;

    public DateTime GetRealTime
    {
        get { return this.currentTime + (DateTime.UtcNow - this.tempBaseTime); }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(this.ReceiveRealTime());
    }

    IEnumerator ReceiveRealTime()
    {
        yield return new WaitForSeconds(2.0f);
        
        // 동기화를 항상 수행 하면 서버에 부하가 갈 수 있으므로, 유니버셜타임을 대부분 맞추고 있으니 
        // 필요할 시 동기화 수행한다.
        currentTime = DateTime.UtcNow.AddHours(9); // KST
        tempBaseTime = DateTime.UtcNow;

        Debug.Log("Get KST Date : " + this.currentTime);

        StartCoroutine(this.getElapsedTime());
        InvokeEvent(true);
        yield break;
    }

    void InvokeEvent(bool isDone)
    {
        if (IsDone == null)
            return;

        IsDone(isDone);
    }

	public DateTime getNistDateWithKST()
	{   
        // DateTime.Now.Millisecond처럼 변화하는 시간을 이용하면
        // 항상 다른 객체를 생성하여 다른곳에 접속할수 있게 된다.
	    System.Random rnd = new System.Random(DateTime.Now.Millisecond);	

		DateTime Result = DateTime.MinValue;
		
        // Nist Time-servers: 
        // http://tf.nist.gov/tf-cgi/servers.cgi
        int ServerNr;
    	const int ServerMax = 10;    	
    	string[] TimeServer = new string[ServerMax + 1];        
        TimeServer[0] = "time.bora.net";
        TimeServer[1] = "maths.kaist.ac.kr";
        TimeServer[2] = "time-a.nist.gov";
        TimeServer[3] = "time.nist.gov";
        TimeServer[4] = "ntp-nist.ldsbc.edu";
        TimeServer[5] = "ntp.ewha.or.kr";
        TimeServer[6] = "ntp.ewha.net";
        TimeServer[7] = "time.ewha.or.kr";
        TimeServer[8] = "time.ewha.net";
        TimeServer[9] = "ticktock.ewha.net";

        ServerNr = rnd.Next(0, ServerMax);

        string TimeServerthis = TimeServer[ServerNr];
        string Nist;
        try
        {

	        //	   Systems supporting the daytime protocol return the date and time as a
	        //	   plain ASCII character string with no special formatting.
	        //	   Systems not implementing the daytime protocol can usually support the
	        //	   equivalent functionality via a Telnet connection to port 13.

	        using TcpClient client = new TcpClient(TimeServerthis, 13);
        	using StreamReader reader = new StreamReader(client.GetStream());

            Nist = string.Empty;
    		
    	    //Reading Response from server	    
    	    Nist += reader.ReadToEnd().TrimEnd();

	        //closing stream and connection
	        reader.Close ();

            Debug.Log(TimeServerthis + " = " + Nist);

            //NTP/NIST reply format: http://tf.nist.gov/service/its.htm
            //mjd=59769
            //dut1=0.0
            //msADV=633
            //leap=0
            //615324271 15 02 15 04 19 50 0 0 54.0 UTC(NIST) *
            //JJJJJJJRNNTLLMMSSsUUUUUUUFICCC
            //J = MJD: modified Julian Date
            //R = Day of the week: 1 = Monday to 7 = Sunday per ISO 8601
            //N = Year: Last 2 digits
            //T = DST indicator: 00 = no DST in effect, 50 = DST in effect
            //L = Leap indicator: 00 = no leap second warning, 59 = leap second added at UTC midnight
            //M = Month: 01-12
            //S = Day of the month: 01-31
            //H = Hour: 00 23
            //M = Minute: 00 59
            //S = Second: 00 60 (leap)
            //s = Sign of UTC-UT1 (space or +/-)
            //U = |UTC-UT1|/10: 0 7
            //msADV(MJD mod 1000) + leap second advance warning (not shown)"UTC(NIST) *" 
    		
            if (Nist.Length > 47 && Nist.Substring(38, 9).Equals("UTC(NIST)"))
            {

                int MJD = int.Parse(Nist.Substring(01, 5));
                int Year = int.Parse(Nist.Substring(7, 2));
                int Month = int.Parse(Nist.Substring(10, 2));
                int Day = int.Parse(Nist.Substring(13, 2));
                int Hour = int.Parse(Nist.Substring(16, 2));
                int Minute = int.Parse(Nist.Substring(19, 2));
                int Second = int.Parse(Nist.Substring(22, 2));

                if (MJD > 51544) Year += 2000; 
   		        else Year += 1999;
        	    Result = new DateTime(Year, Month, Day, Hour, Minute, Second);

	            // 서버의 시간 범위는 UTC이므로, 9시간을 추가해 준다. KST
                Result = Result.AddHours(9);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(TimeServerthis + " = " + e);
        }

        Debug.Log("Get NIST Date : " + Result);

        return Result;
	}

    IEnumerator getElapsedTime()
    {
        while (true)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }
}
