@echo off
rem STAND-IN for the separate WiFiLocation program, which is not part of this project. The
rem favorites window starts it with the quoted SSID of a favorite; this stand-in appends that
rem name to WiFiLocation.log beside itself and exits 0.
>>"%~dp0WiFiLocation.log" echo(%~1
exit /b 0
