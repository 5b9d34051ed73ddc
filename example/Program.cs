// Does the ASP page's part: example SERVER-IP PORT MESSAGE
mysocket.aspsock sock = new mysocket.aspsock();
sock.Class_Initial();
sock.createtcpsocket();
sock.connectsocket(args[0], int.Parse(args[1]));
sock.send(args[2]);
sock.receive();
System.Console.WriteLine(sock.receivemessage);
sock.class_teminial();
