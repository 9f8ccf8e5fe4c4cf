/*
 * Picks a motion detector strategy for a B-series camera and loads it with the device's settings.
 * CreateMotionDetectorStrategy starts from the software API detector and keeps it unless both a
 * model name and a firmware version are known. When they are, a ZenroRel or Dyndrive cloud type
 * selects the cloud detector. Otherwise GetFunctionsForApi chooses by model and firmware. Device
 * parameters are copied onto whichever strategy results.
 */
using Peldatro.Camera;

namespace Peldatro.BSeries.API
{
	public static class Factory
	{
		public static IMotionDetectorFunctions CreateMotionDetectorStrategy(BSeriesBaseCamera device, CloudType cloudType = CloudType.None)
		{
			//	Сначала в подавляющем большинстве случаев подойдёт програмный детектор
			IMotionDetectorFunctions strategy = new MotionDetectorFunctionsAPI();

			BSeriesFirmwareVersion firmwareVersion = (BSeriesFirmwareVersion)device.FirmwareVersion;
			// ZenroRel models force the cloud type whatever the caller passed.
			if (BCamModels.IsDeviceZenroRel(device.CamModel)) {
				cloudType = CloudType.ZenroRel;
			}
			
			// Without a model name or firmware, the default API detector is kept, even for cloud
			// devices.
			if
				(	!string.IsNullOrEmpty(device.CamModel)
					&&	firmwareVersion != null
				)
			{
				
				//	Проверяем облачный сервис, если есть, то используем облачный детектор
				if(cloudType == CloudType.ZenroRel || cloudType == CloudType.Dyndrive) 
				{
					strategy = new MotionDetectorFunctionsCloud();
				}
				else 
				{
					strategy = GetFunctionsForApi( device.CamModel, firmwareVersion);
				}
			}
			
			//	Передаём параметры устройства в созданную стратегию
			strategy.DeviceModel = device.CamModel;
			// These properties are set after selection, so every branch, the default included,
			// gets the same device settings.
			strategy.MacAddress = device.MacAddress;
			strategy.FirmwareVersion = firmwareVersion;
			strategy.ConnectionString = device.conString;
			strategy.ProgramMotionDetectionDelay = device.ProgramMotionDetectionDelay;
			strategy.NetworkTimeouts = device.NetworkTimeouts;
			return strategy;
		}


		private static IMotionDetectorFunctions GetFunctionsForApi(string deviceModel, BSeriesFirmwareVersion firmwareVersion)
		{
			IMotionDetectorFunctions functions;
			//	настраиваем стратегию детектора движения
			if (firmwareVersion >= BCamModels.FirmwareVersion3Gen) 
			{
				
				// This needs an exact firmware string; on other 3rd-gen firmware, B2250 and B5650
				// fall through to the list below, which names both.
				if (deviceModel.In("B2250", "B5650")
				    && firmwareVersion.String == "3.1.0.0.1.19") {
					functions = new MotionDetectorFunctionsBxx50();
				} 
				else if
				(
					BCamModels.IsB1210Series(deviceModel) || 
					BCamModels.IsB1510Series(deviceModel) || 
					BCamModels.IsB1710Series(deviceModel) || 
					BCamModels.IsB2230Series(deviceModel) || 
					BCamModels.IsB2520Series(deviceModel) || 
					BCamModels.IsB2530Series(deviceModel) || 
					BCamModels.IsB2710Series(deviceModel) || 
					BCamModels.IsB2720Series(deviceModel) || 
					BCamModels.IsB553Series(deviceModel) || 
					BCamModels.IsB8520HSeries(deviceModel) || 
					BCamModels.IsB9630Series(deviceModel) || 
					deviceModel.In("B102S", "B850102S", "B-1018", "B1114", "B2250", "BV2720RZKE", "B4230", "B4230RVZ", "B4230RCVZ", "B55-5H","B57-30RW", "B5650", "B89L2-5230Z40", "NK54140R2") ||
					(deviceModel == "B85(54)-x-IP2" && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
				)
				{
					functions = new MotionDetectorFunctionsAPIFW3Hi3516c();
				}
				else if ( (BCamModels.IsIntercom(deviceModel) &&
				          (firmwareVersion.Platform.In(17u, 25u, 27u) 
				          ||  firmwareVersion >= BCamModels.FirmwareVersion2_18))) 
				{
					//	С учётом того что все интерком модели ранее комплектовались камерами 2 поколения, с прошивкой 2.18,
					//	можно с уверенность предположить что поддержка API движения устройствами была добавлена в этой версии прошивки
					functions = new MotionDetectorFunctionsAPIFW3Hi3516c();
				}
				else if (BCamModels.FirmwareVersion1_18_12 == firmwareVersion)
				{
					functions = new MotionDetectorFunctionsAPIFW3Hi3516c();
				} 
				else {
					functions = new MotionDetectorFunctionsAPIFW3();
				}
			} 
			else {
				// Firmware below FirmwareVersion3Gen always gets the base API detector, whatever
				// the model.
				functions = new MotionDetectorFunctionsAPI();
			}
			
			return functions;
		}
	}
}
